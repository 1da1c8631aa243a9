// Stand-in for the AutoCAD Civil 3D .NET API: the host's runtime types that the plug-in uses.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    /// <summary>
    /// These members are numbered from zero. In AutoCAD, LispDataType members carry fixed
    /// result-buffer type codes and include more kinds, so the codes here differ from the host's.
    /// </summary>
    public enum LispDataType
    {
        Int16,
        Int32,
        Double,
        Text,
        ListBegin,
        ListEnd
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode) : this(typeCode, null)
        {
        }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }

        public int TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class ResultBuffer
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }
    }

    public class DynamicLinker
    {
        private readonly List<string> loadedModules = new List<string>();

        public List<string> GetLoadedModules()
        {
            return loadedModules;
        }

        public void LoadModule(string fileName)
        {
            loadedModules.Add(fileName.ToLower());
        }

        public void UnloadModule(string fileName)
        {
            loadedModules.Remove(fileName.ToLower());
        }
    }

    public static class SystemObjects
    {
        private static readonly DynamicLinker dynamicLinker = new DynamicLinker();

        public static DynamicLinker DynamicLinker
        {
            get { return dynamicLinker; }
        }
    }
}
