/*
 * Registers the assembly as an AutoCAD extension application that refuses to initialize unless the
 * host is Civil 3D running within an accepted AutoCAD version range. Static helpers turn the
 * application version into a double, detect Civil 3D from the list of loaded ObjectARX modules,
 * and list the names of loaded .NET assemblies. Initialize combines the first two checks, and
 * Terminate does nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace VellaVo.C3DTools
{
    public class MyPlugin: IExtensionApplication
    {
        public static double AutoCADVersion()
        {
            Version ver = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;
            // Combines major and minor into one number; for example, version 24.3 gives 24 + 3 /
            // 10.0 = 24.3.
            double AcadMainVersion = ver.Major + ver.Minor / 10.0;

            return AcadMainVersion;
        }
        public static bool IsCivil3D()
        {
            bool bCivil = false;

            List<string> loadedDlls = GetLoadedAssemblies();

            // The result depends only on whether the lowercase name "aecbase.dbx" appears among
            // the dynamically linked modules; the assembly list above plays no part in it.
            bCivil = Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.GetLoadedModules().Contains("AecBase.dbx".ToLower());

            return bCivil;
        }
        /// <summary>
        /// Returns the upper-cased manifest module name of every assembly loaded in the current
        /// AppDomain.
        /// </summary>
        public static List<string> GetLoadedAssemblies()
        {
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            var result = new List<string>();
            foreach (Assembly assembly in loadedAssemblies)
            {

                string dllName = assembly.ManifestModule.Name;
                string versionName = assembly.FullName;

                if (versionName.Contains("Version="))
                {
                    versionName = versionName.Substring(versionName.IndexOf("Version=") + "Version=".Length);
                    versionName = versionName.Remove(versionName.IndexOf(','));
                }
                else
                    versionName = "";

                result.Add(dllName.ToUpper());
            }

            return result;
        }

        void IExtensionApplication.Initialize()
        {
            // Get the current document and editor
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            double AcadMain = AutoCADVersion();

            bool IsC3D = IsCivil3D();

            // Accepted versions run from 22.0 to 24.3 inclusive; outside that range, or without
            // Civil 3D, the warning is printed and the throw makes Initialize fail.
            if (!IsC3D || AcadMain < 22 || AcadMain > 24.3)
            {
                ed.WriteMessage("\nWarning: Cannot load QuariTec.dll. It was written for Civil 3D 2018 to 2024. ");
                throw new System.Exception();
            }

        }

        void IExtensionApplication.Terminate()
        {
        }
    }
}
