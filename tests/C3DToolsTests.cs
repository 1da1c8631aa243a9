using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Xunit;

// The host's state in the stand-in is static, as in the host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VellaVo.C3DTools.Tests
{
    public class C3DToolsTests
    {
        private readonly StringWriter commandLine = new StringWriter();
        private readonly C3DCOGOPoints points = new C3DCOGOPoints();

        // Civil 3D 24.3 with a drawing of points 1 and 2.
        public C3DToolsTests()
        {
            Console.SetOut(commandLine);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Version = new Version(24, 3);
            // The linker's module list is static and keeps duplicates, and each unload removes one
            // entry. Unloading first leaves exactly one copy, so a single unload in a test really
            // takes the module out.
            SystemObjects.DynamicLinker.UnloadModule("AecBase.dbx");
            SystemObjects.DynamicLinker.LoadModule("AecBase.dbx");
            // A new document empties the drawing; without it, adding points 1 and 2 again would
            // throw on the duplicate numbers.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = new Document();
            CivilApplication.ActiveDocument.CogoPoints.Add(1, new Point3d(10.0, 20.0, 5.0));
            CivilApplication.ActiveDocument.CogoPoints.Add(2, new Point3d(30.0, 40.0, 7.5));
        }

        private static ResultBuffer Arguments(params TypedValue[] values)
        {
            ResultBuffer buffer = new ResultBuffer();
            foreach (TypedValue value in values)
            {
                buffer.Add(value);
            }
            return buffer;
        }

        private static TypedValue Value(LispDataType type, object value)
        {
            return new TypedValue((int)type, value);
        }

        /// <summary>
        /// Keeps only the values and drops their type codes.
        /// </summary>
        private static object[] Values(ResultBuffer buffer)
        {
            return Array.ConvertAll(buffer.AsArray(), value => value.Value);
        }

        [Fact]
        public void InitializePassesOnCivil3D243()
        {
            ((IExtensionApplication)new MyPlugin()).Initialize();

            // No output means Initialize raised no warning.
            Assert.Equal("", commandLine.ToString());
        }

        [Theory]
        [InlineData(24, 4, true)]
        [InlineData(21, 9, true)]
        [InlineData(24, 3, false)]
        public void InitializeWarnsAndThrowsOutsideCivil3D2018To2024(int major, int minor, bool aecBaseLoaded)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Version = new Version(major, minor);
            if (!aecBaseLoaded)
            {
                SystemObjects.DynamicLinker.UnloadModule("AecBase.dbx");
            }

            // Assert.Throws passes only for exactly System.Exception, not for a subclass.
            Assert.Throws<Exception>(() => ((IExtensionApplication)new MyPlugin()).Initialize());
            Assert.Contains("Warning: Cannot load", commandLine.ToString());
        }

        [Fact]
        public void SetPointLocationMovesTheLabelKeepingTheElevation()
        {
            // Point 2 starts at 30, 40, 7.5; only X and Y are given, so Z stays 7.5.
            Assert.True(points.smSetPointLocation(Arguments(Value(LispDataType.Int16, (short)2), Value(LispDataType.Double, 100.0), Value(LispDataType.Double, 200.0))));

            Assert.Equal(new object[] { 100.0, 200.0, 7.5 }, Values(points.smGetPointLocation(Arguments(Value(LispDataType.Int16, (short)2)))));
        }

        [Theory]
        [InlineData(LispDataType.Int16, (short)1)]
        [InlineData(LispDataType.Int32, 1)]
        [InlineData(LispDataType.Double, 1.0)]
        public void GetPointLocationReturnsXYZ(LispDataType type, object number)
        {
            // The point number is accepted as Int16, Int32 or Double.
            ResultBuffer location = points.smGetPointLocation(Arguments(Value(type, number)));

            // The location is three separate reals, X, Y and Z, not a nested list.
            Assert.Equal(new[] { (int)LispDataType.Double, (int)LispDataType.Double, (int)LispDataType.Double }, Array.ConvertAll(location.AsArray(), value => value.TypeCode));
            Assert.Equal(new object[] { 10.0, 20.0, 5.0 }, Values(location));
        }

        [Fact]
        public void GetPointNumbersReturnsOneListAndNilOnAnEmptyDrawing()
        {
            TypedValue[] numbers = points.smGetPointNumbers(null).AsArray();

            // Null arguments mean none were passed. The numbers come back as Int32 inside one
            // list, which the example host prints as (1 2).
            Assert.Equal(new[] { (int)LispDataType.ListBegin, (int)LispDataType.Int32, (int)LispDataType.Int32, (int)LispDataType.ListEnd }, Array.ConvertAll(numbers, value => value.TypeCode));
            Assert.Equal(new object[] { null, 1, 2, null }, Array.ConvertAll(numbers, value => value.Value));

            // A new document has no points, and an empty drawing gives null, which prints as nil.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = new Document();
            Assert.Null(points.smGetPointNumbers(null));
        }

        [Fact]
        public void GetPointCountReturnsTheNumberOfPoints()
        {
            Assert.Equal(2, points.smGetPointCount(null));
        }

        [Fact]
        public void ArgumentErrorsReturnNilAndSayWhy()
        {
            TypedValue number = Value(LispDataType.Int16, (short)1);
            TypedValue real = Value(LispDataType.Double, 1.0);
            // An Int16 where a real is expected, as opposed to number, which is an Int16 where a
            // point number is expected.
            TypedValue whole = Value(LispDataType.Int16, (short)1);

            Assert.False(points.smSetPointLocation(null));
            Assert.False(points.smSetPointLocation(Arguments(number, real)));
            Assert.False(points.smSetPointLocation(Arguments(number, real, real, real)));
            Assert.False(points.smSetPointLocation(Arguments(Value(LispDataType.Text, "a"), real, real)));
            Assert.False(points.smSetPointLocation(Arguments(number, whole, real)));
            Assert.False(points.smSetPointLocation(Arguments(number, real, whole)));
            Assert.Null(points.smGetPointLocation(null));
            Assert.Null(points.smGetPointLocation(Arguments(number, number)));
            Assert.Null(points.smGetPointLocation(Arguments(Value(LispDataType.Text, "a"))));
            Assert.Null(points.smGetPointNumbers(Arguments(number)));
            Assert.Equal(0, points.smGetPointCount(Arguments(number)));

            // Each failing call writes one line, in call order. An Int16 in place of a real gives
            // numberp with the value quoted, and text in place of a point number gives fixnump.
            Assert.Equal("\n; error: too few arguments \n; error: too few arguments \n; error: too many arguments "
                + "\n; error: bad argument type: fixnump \"a\" \n; error: bad argument type: numberp \"1\" "
                + "\n; error: bad argument type: numberp \"1\" \n; error: too few arguments \n; error: too many arguments "
                + "\n; error: bad argument type: fixnump \"a\" \n; error: too many arguments \n; error: too many arguments ", commandLine.ToString());
            // The rejected calls have left point 1 where it was.
            Assert.Equal(new object[] { 10.0, 20.0, 5.0 }, Values(points.smGetPointLocation(Arguments(number))));
        }

        [Fact]
        public void AnUnknownPointNumberIsNotFound()
        {
            TypedValue number = Value(LispDataType.Int16, (short)9);

            Assert.False(points.smSetPointLocation(Arguments(number, Value(LispDataType.Double, 1.0), Value(LispDataType.Double, 1.0))));
            // An unknown number yields an empty buffer rather than null; the example host prints
            // it as nil.
            Assert.Empty(points.smGetPointLocation(Arguments(number)).AsArray());
            // Both calls write the same not-found line.
            Assert.Equal("\nError: Point number 9 not found. \nError: Point number 9 not found. ", commandLine.ToString());
        }
    }
}
