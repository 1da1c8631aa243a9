// Stand-in for the AutoCAD Civil 3D .NET API: a drawing's COGO points and their labels.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public class CogoPoint
    {
        private readonly Point3d location;

        internal CogoPoint(uint pointNumber, Point3d location)
        {
            PointNumber = pointNumber;
            this.location = location;
            LabelLocation = location;
        }

        public uint PointNumber { get; private set; }
        public Point3d LabelLocation { get; set; }

        public void ResetLabelLocation()
        {
            LabelLocation = location;
        }
    }

    public class CogoPointCollection : IEnumerable<ObjectId>
    {
        private readonly SortedDictionary<uint, CogoPoint> points = new SortedDictionary<uint, CogoPoint>();

        public uint Count
        {
            get { return (uint)points.Count; }
        }

        /// <summary>
        /// AutoCAD's CogoPointCollection has no Add taking a point number. Its Add takes a location
        /// and assigns the number itself.
        /// </summary>
        public void Add(uint pointNumber, Point3d location)
        {
            points.Add(pointNumber, new CogoPoint(pointNumber, location));
        }

        public bool Contains(uint pointNumber)
        {
            return points.ContainsKey(pointNumber);
        }

        public ObjectId GetPointByPointNumber(uint pointNumber)
        {
            return new ObjectId(points[pointNumber]);
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            foreach (CogoPoint point in points.Values)
            {
                yield return new ObjectId(point);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
