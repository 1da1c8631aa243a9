/*
 * Exposes Civil 3D COGO point reads and edits to AutoLISP as four Lisp-callable functions. Each
 * function opens a transaction on the working database and takes the COGO point collection from
 * the active Civil document. Where a point is needed, it is looked up by its point number, and
 * values are converted between LISP typed values and .NET types. Argument checks print messages
 * worded like AutoLISP's own errors and then return false, null or 0 rather than throwing.
 * Exceptions inside the transaction are caught, so LISP callers always get an ordinary return
 * value.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Civil.ApplicationServices;


namespace VellaVo.C3DTools
{
    class C3DCOGOPoints
    {
        /// <summary>
        /// Expects (point-number x y) and returns true only when the point exists and its label
        /// location was set; every argument error, missing point or exception returns false.
        /// </summary>
        [LispFunction("smSetPointLocation")]
        public bool smSetPointLocation(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            bool Success = false;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return false;
            }
            // A null buffer is the zero-argument case handled above, so this check only needs to
            // enforce exactly three values.
            Array argsArray = resBuf.AsArray();
            if (argsArray.Length < 3)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return false;
            }
            if (argsArray.Length > 3)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return false;
            }
            TypedValue[] tvArray = resBuf.AsArray();
            Object Pointno = null;

            // The point number may arrive as a 16-bit or 32-bit integer or as a real such as 12.0,
            // so it is held as an object until the conversion inside the transaction.
            if (tvArray[0].TypeCode == (int)LispDataType.Int16)
            {
                Pointno = (Int16)tvArray[0].Value;
            }
            else if (tvArray[0].TypeCode == (int)LispDataType.Int32)
            {
                Pointno = (Int32)tvArray[0].Value;
            }
            else if (tvArray[0].TypeCode == (int)LispDataType.Double)
            {
                Pointno = (Double)tvArray[0].Value;
            }
            else
            {
                string strBadArg = System.Convert.ToString((((TypedValue)(argsArray.GetValue(0))).Value));
                ed.WriteMessage("\n; error: bad argument type: fixnump \"" + strBadArg + "\" ");
                return false;
            }

            // X and Y must be reals: an integer such as 100 is rejected with the numberp message,
            // so callers pass 100.0.
            if (tvArray[1].TypeCode != (int)LispDataType.Double)
            {
                string strBadArg = System.Convert.ToString((((TypedValue)(argsArray.GetValue(1))).Value));
                ed.WriteMessage("\n; error: bad argument type: numberp \"" + strBadArg + "\" ");
                return false;
            }
            if (tvArray[2].TypeCode != (int)LispDataType.Double)
            {
                string strBadArg = System.Convert.ToString((((TypedValue)(argsArray.GetValue(2))).Value));
                ed.WriteMessage("\n; error: bad argument type: numberp \"" + strBadArg + "\" ");
                return false;
            }


            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            double x = (Double)((TypedValue)argsArray.GetValue(1)).Value;
            double y = (Double)((TypedValue)argsArray.GetValue(2)).Value;
            // This Z of 0 is only provisional; the location is rebuilt once the point has been
            // found.
            Point3d location = new Point3d(x, y, 0);
            try
            {
                using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    // Convert.ToUInt32 rounds a real to the nearest integer, with halves going to
                    // the even number (7.5 gives 8, 6.5 gives 6), and throws OverflowException for
                    // negative input, which the catch below prints.
                    uint uPointNo = Convert.ToUInt32(Pointno);
                    Autodesk.Civil.DatabaseServices.CogoPointCollection cogoPointCollection = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;
                    // Contains is tested first so GetPointByPointNumber is called only for numbers
                    // that exist.
                    if (cogoPointCollection.Contains(uPointNo))
                    {
                        ObjectId pointObjId = cogoPointCollection.GetPointByPointNumber(uPointNo);

                        // Open the point as an editable object
                        Autodesk.Civil.DatabaseServices.CogoPoint cogoPoint = (Autodesk.Civil.DatabaseServices.CogoPoint)transaction.GetObject(pointObjId, OpenMode.ForWrite);

                        // We want automatic label placement
                        cogoPoint.ResetLabelLocation();

                        // Only X and Y come from the caller; Z is kept from the label after the
                        // reset. For example, (smSetPointLocation 5 100.0 200.0) with a reset
                        // label Z of 12.3 gives (100, 200, 12.3).
                        location = new Point3d(x, y, cogoPoint.LabelLocation.Z);

                        cogoPoint.LabelLocation = location;

                        Success = true;
                    }
                    else
                    {
                        ed.WriteMessage("\nError: Point number " + uPointNo + " not found. ");
                    }

                    // The commit also runs when the point was not found; in that case nothing was
                    // opened for write.
                    transaction.Commit();
                }

            }
            catch (System.Exception e)
            {
                // Success is still false here, so the LISP caller receives nil after the message.
                ed.WriteMessage("\nException Message is  : " + e.Message.ToString());
            }

            return Success;

        }
        /// <summary>
        /// Expects one point number and returns the label location as three reals x y z; argument
        /// errors return null, while a missing point or an exception returns an empty buffer after
        /// printing a message.
        /// </summary>
        [LispFunction("smGetPointLocation")]
        public ResultBuffer smGetPointLocation(ResultBuffer resBuf)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer resBufReturn = new ResultBuffer();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            Array argsArray = resBuf.AsArray();

            // Only the upper bound is checked here, because the no-argument case arrives as a null
            // buffer and is handled above.
            if (argsArray.Length > 1)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }
            TypedValue[] tvArray = resBuf.AsArray();
            Object Pointno = null;

            if (tvArray[0].TypeCode == (int)LispDataType.Int16)
            {
                Pointno = (Int16)tvArray[0].Value;
            }
            else if (tvArray[0].TypeCode == (int)LispDataType.Int32)
            {
                Pointno = (Int32)tvArray[0].Value;
            }
            else if (tvArray[0].TypeCode == (int)LispDataType.Double)
            {
                Pointno = (Double)tvArray[0].Value;
            }
            else
            {
                string strBadArg = System.Convert.ToString((((TypedValue)(argsArray.GetValue(0))).Value));
                ed.WriteMessage("\n; error: bad argument type: fixnump \"" + strBadArg + "\" ");
                return null;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            try
            {
                using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    uint uPointNo = Convert.ToUInt32(Pointno);
                    Autodesk.Civil.DatabaseServices.CogoPointCollection cogoPointCollection = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;
                    if (cogoPointCollection.Contains(uPointNo))
                    {
                        ObjectId pointObjId = cogoPointCollection.GetPointByPointNumber(uPointNo);

                        // Opening for read is enough because nothing is modified, yet the
                        // transaction is still committed below.
                        Autodesk.Civil.DatabaseServices.CogoPoint cogoPoint = (Autodesk.Civil.DatabaseServices.CogoPoint)transaction.GetObject(pointObjId, OpenMode.ForRead);

                        Point3d location = cogoPoint.LabelLocation;
                        double x = location.X;
                        double y = location.Y;
                        double z = location.Z;

                        resBufReturn.Add(new TypedValue((int)LispDataType.Double, x));
                        resBufReturn.Add(new TypedValue((int)LispDataType.Double, y));
                        resBufReturn.Add(new TypedValue((int)LispDataType.Double, z));

                    }
                    else
                    {
                        ed.WriteMessage("\nError: Point number " + uPointNo + " not found. ");
                    }

                    transaction.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("\nException Message is  : " + e.Message.ToString());
            }

            return resBufReturn;

        }
        /// <summary>
        /// Takes no arguments and returns every point number wrapped in ListBegin/ListEnd, so LISP
        /// receives a single list such as (1 2 5); it returns null when the drawing has no points
        /// or when any exception occurs, and no message is printed for the exception.
        /// </summary>
        [LispFunction("smGetPointNumbers")]
        public ResultBuffer smGetPointNumbers(ResultBuffer resBuf)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer resBufReturn = new ResultBuffer();

            // Any argument at all is rejected, since a non-null buffer means at least one value
            // was passed.
            if (resBuf != null)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            uint pointCount = 0;

            try
            {
                using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Autodesk.Civil.DatabaseServices.CogoPointCollection cogoPointCollection = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                    if (cogoPointCollection.Count > 0)
                    {
                        resBufReturn.Add(new TypedValue((int)LispDataType.ListBegin));
                        // Each element of the collection is an ObjectId, so every point must be
                        // opened to read its number.
                        foreach (ObjectId elem in cogoPointCollection)
                        {
                            Autodesk.Civil.DatabaseServices.CogoPoint cogoPoint = (Autodesk.Civil.DatabaseServices.CogoPoint)transaction.GetObject(elem, OpenMode.ForRead);

                            int p_num = (int)cogoPoint.PointNumber;

                            resBufReturn.Add(new TypedValue((int)LispDataType.Int32, p_num));
                            pointCount++;

                        }
                        resBufReturn.Add(new TypedValue((int)LispDataType.ListEnd));
                    }

                    transaction.Commit();

                }

                // pointCount is raised once per number added, so zero also means no list markers
                // were written.
                if (pointCount == 0)
                {
                    return null;
                }
                else
                {
                    return resBufReturn;
                }

            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Returns the number of COGO points as an int; an argument error, an empty drawing and an
        /// exception all return 0, so the caller cannot tell them apart.
        /// </summary>
        [LispFunction("smGetPointCount")]
        public int smGetPointCount(ResultBuffer resBuf)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer resBufReturn = new ResultBuffer();

            if (resBuf != null)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return 0;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            uint pointCount = 0;

            try
            {
                using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Autodesk.Civil.DatabaseServices.CogoPointCollection cogoPointCollection = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                    // Count is read straight from the collection and no point objects are opened.
                    pointCount = cogoPointCollection.Count;

                    transaction.Commit();

                }


                return (int)pointCount;

            }
            catch
            {
                return 0;
            }

        }
    }
}
