// Stand-in for the AutoCAD Civil 3D .NET API: the editor, whose messages go to the host's
// command line, here standard output.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }
    }
}
