// Stand-in for AutoCAD's command line (Autodesk.AutoCAD.EditorInput): each prompt is written
// to standard output and answered by a line of standard input, or by the arguments of
// Editor.Command while a command runs from it. A selection is answered with handles, a point
// with "x,y" or "x,y,z"; an empty line ends or skips the prompt, the end of input cancels it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        None,
        Cancel,
        Error
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value)
            : base(status, null)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
            : base(status, null)
        {
            Value = value;
        }

        public SelectionSet Value { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])ids.Clone();
        }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
    }

    public class PromptPointOptions
    {
        public PromptPointOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public bool AllowNone { get; set; }
    }

    public class Editor
    {
        private readonly Database database;
        private readonly Queue<string> commandArguments = new Queue<string>();

        internal Editor(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Maps user coordinates to world coordinates.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, parameter));
        }

        public PromptResult GetString(string message)
        {
            string answer = ReadAnswer(message);
            // The whole trimmed line comes back, spaces included; AutoCAD's GetString(string) ends
            // the answer at the first space.
            return answer == null ? new PromptResult(PromptStatus.Cancel, null) : new PromptResult(PromptStatus.OK, answer);
        }

        public PromptPointResult GetPoint(string message)
        {
            return GetPoint(new PromptPointOptions(message));
        }

        /// <summary>
        /// Reads a point; as in AutoCAD, it is given in the current user coordinates.
        /// </summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            // BasePoint and UseBasePoint are ignored here; in AutoCAD they draw a rubber-band line
            // from the base point while picking.
            while (true)
            {
                string answer = ReadAnswer(options.Message);
                if (answer == null)
                {
                    return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                }
                if (answer.Length == 0)
                {
                    return new PromptPointResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, Point3d.Origin);
                }
                // Only plain comma-separated numbers parse here; AutoCAD also takes relative (@)
                // and polar (<) entry.
                double[] c = answer.Split(',').Select(v => double.TryParse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN).ToArray();
                if ((c.Length == 2 || c.Length == 3) && !c.Any(double.IsNaN))
                {
                    return new PromptPointResult(PromptStatus.OK, new Point3d(c[0], c[1], c.Length == 3 ? c[2] : 0));
                }
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        /// <summary>
        /// Reads the handles of the objects to select; unknown and erased handles are left out.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            string answer = ReadAnswer(options.MessageForAdding);
            if (answer == null)
            {
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            }
            List<ObjectId> ids = new List<ObjectId>();
            foreach (string token in answer.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (long.TryParse(token, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long handle))
                {
                    try
                    {
                        ObjectId id = database.GetObjectId(false, new Handle(handle), 0);
                        if (!id.IsErased && !ids.Contains(id))
                        {
                            ids.Add(id);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids.ToArray()));
        }

        /// <summary>
        /// The entity drawn last.
        /// </summary>
        public PromptSelectionResult SelectLast()
        {
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForRead);
                ObjectId[] ids = space.ToArray();
                return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(new[] { ids[ids.Length - 1] }));
            }
        }

        /// <summary>
        /// Runs a command; its arguments answer the command's prompts before standard input does.
        /// </summary>
        public void Command(params object[] parameter)
        {
            if (parameter.Length == 0)
            {
                return;
            }
            foreach (object argument in parameter.Skip(1))
            {
                commandArguments.Enqueue(Convert.ToString(argument, CultureInfo.InvariantCulture));
            }
            try
            {
                CommandHost.Run(Convert.ToString(parameter[0], CultureInfo.InvariantCulture));
            }
            finally
            {
                commandArguments.Clear();
            }
        }

        private string ReadAnswer(string message)
        {
            Console.Write(message + ": ");
            string answer = commandArguments.Count > 0 ? commandArguments.Dequeue() : Console.In.ReadLine();
            Console.WriteLine(answer);
            return answer?.Trim();
        }
    }
}
