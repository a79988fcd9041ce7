// Stand-in for the host vision platform that loads the step as a plug-in: its jobs, the step base
// ToolBase, its result types, its message and log outputs, its main window and the start, with one job
// whose outputs take the place of the steps before this one.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using HalconDotNet;
using ViewWindow;

namespace ZenviNo
{
    public enum DataType { Himage, Pose, Hregion, Num }

    [Serializable]
    public class XYU
    {
        public PointD Point { get; set; } = new PointD();
        public double U { get; set; }

        [Serializable]
        public class PointD
        {
            public double X { get; set; }
            public double Y { get; set; }
        }
    }

    public class CommonResult
    {
        public int ProjectId;
        public string Tooltype;
        public double Q_ROW, Q_COL, Q_Angle;
    }

    [Serializable]
    public class ModuleParam
    {
        public string ModuleName;
        public int ProjectID;
        public string tooltype;
    }

    /// <summary>A job: its outputs by link name ("模块名.输出名") and the results its steps publish.</summary>
    public class Cthread
    {
        static readonly List<Cthread> jobs = new List<Cthread>();

        public string jobName;
        public Dictionary<string, List<CommonResult>> ResultsDic = new Dictionary<string, List<CommonResult>>();
        internal Dictionary<string, (DataType Type, object Value)> Outputs = new Dictionary<string, (DataType, object)>();

        /// <summary>Job names are unique: a new job takes the place of an older one of its name.</summary>
        public Cthread(string name)
        {
            jobName = name;
            jobs.RemoveAll(j => j.jobName == name);
            jobs.Add(this);
        }

        public static Cthread FindJobByName(string name) => jobs.Find(j => j.jobName == name);

        public string GetoneImage() => Outputs.FirstOrDefault(o => o.Value.Type == DataType.Himage).Key;

        public object GeOutPutParamByName(string link, DataType type) => Outputs.TryGetValue(link, out var output) ? output.Value : null;
    }

    [Serializable]
    public abstract class ToolBase
    {
        public ModuleParam ModuleParam = new ModuleParam();

        /// <summary>True only while a step is run by hand.</summary>
        public bool Operatoolrun;

        protected ToolBase()
        {
            ModuleParam.ModuleName = ((DisplayNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DisplayNameAttribute))).DisplayName;
            ModuleParam.tooltype = GetType().Name;
        }

        public abstract bool ExeModule();

        public Cthread GetJoeName() => UI_Tool.M_instance.SelectedJob();

        public void AddOutPutParam(string name, string typeName, object value)
        {
            GetJoeName().Outputs[ModuleParam.ModuleName + "." + name] = ((DataType)Enum.Parse(typeof(DataType), typeName), value);
        }

        public UI_Tool GetImageWindowControl() => UI_Tool.M_instance;
    }

    public static class Solution
    {
        /// <summary>True while the solution runs.</summary>
        public static bool starfrom;
    }

    public static class Log
    {
        public static void SaveError(Exception ep) => UI_Out.M_instance.Output(ep.ToString(), Color.Red);
    }

    /// <summary>The message box of the main window; each message is printed to the console too.</summary>
    public class UI_Out : RichTextBox
    {
        public static UI_Out M_instance;

        public void Output(string text, Color colour)
        {
            Console.WriteLine(text);
            SelectionStart = TextLength;
            SelectionColor = colour;
            AppendText(text + Environment.NewLine);
        }

        public void OutputMsg(string text, Color colour) => Output(text, colour);
    }

    /// <summary>
    /// The main window and the start: job "Job1" with the image output "图像采集.图像" and the pose outputs
    /// "定位.位置" and "定位.位置列表" taken from the pose box, the step's editor, then the step.
    /// </summary>
    public class UI_Tool : Form
    {
        public static UI_Tool M_instance;
        public TreeView jobView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        public HWindow_Final hwc_imageWindow = new HWindow_Final { Dock = DockStyle.Fill };
        internal TextBox poseBox = new TextBox { Dock = DockStyle.Top };
        internal Cthread job = new Cthread("Job1");
        internal Rematrix step;

        public UI_Tool(string imageFile)
        {
            M_instance = this;
            UI_Out.M_instance = new UI_Out { Dock = DockStyle.Bottom, Height = 150, ReadOnly = true };
            Text = "矩形矩阵";
            ClientSize = new Size(1000, 700);
            job.Outputs["图像采集.图像"] = (DataType.Himage, imageFile == null ? new HImage("byte", 640, 480) : new HImage(imageFile));
            ShowImage();
            poseBox.TextChanged += (s, e) => SetPoses();
            poseBox.Text = "200,300,0";
            var edit = new Button { Text = "编辑", Dock = DockStyle.Bottom };
            var run = new Button { Text = "运行", Dock = DockStyle.Bottom };
            var left = new Panel { Dock = DockStyle.Left, Width = 220 };
            left.Controls.AddRange(new Control[] { jobView, new Label { Text = "位置 row,col,angle;…", Dock = DockStyle.Top }, edit, run });
            left.Controls.Add(poseBox);
            Controls.AddRange(new Control[] { hwc_imageWindow, left, UI_Out.M_instance });
            jobView.Nodes.Add("Job1").Nodes.Add("矩形矩阵");
            jobView.ExpandAll();
            jobView.SelectedNode = jobView.Nodes[0];
            jobView.BeforeSelect += (s, e) => e.Cancel = e.Node.Parent != null;
            new UI_Rematrix();
            step = new Rematrix();
            edit.Click += (s, e) => Edit();
            run.Click += (s, e) => Run();
        }

        public Cthread SelectedJob() => Cthread.FindJobByName(jobView.SelectedNode.Text);

        /// <summary>Both pose outputs from the box: the list holds every pose, the single pose is the first.</summary>
        void SetPoses()
        {
            try
            {
                var poses = poseBox.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                    .Select(v => new XYU { Point = { X = v[0], Y = v[1] }, U = v[2] }).ToList();
                job.Outputs["定位.位置列表"] = (DataType.Pose, poses);
                job.Outputs["定位.位置"] = (DataType.Pose, poses.FirstOrDefault());
            }
            catch (Exception) { } // a pose still being typed: the outputs keep the last whole list
        }

        void Edit()
        {
            if (UI_Rematrix.Instance.IsDisposed) new UI_Rematrix();
            UI_Rematrix.Instance.ModuleObjBase = step;
            UI_Rematrix.Instance.Show(this);
            UI_Rematrix.Instance.Activate();
        }

        void ShowImage() => hwc_imageWindow.HobjectToHimage((HImage)job.Outputs["图像采集.图像"].Value);

        void Run()
        {
            ShowImage();
            Solution.starfrom = true;
            step.ExeModule();
            Solution.starfrom = false;
            var regions = (List<HRegion>)job.GeOutPutParamByName("矩形矩阵.矩阵区域", DataType.Hregion);
            UI_Out.M_instance.Output($"矩阵区域: {regions?.Count ?? 0} 个区域; 模块运行状态: {job.GeOutPutParamByName("矩形矩阵.模块运行状态", DataType.Num)}", Color.Black);
            if (job.ResultsDic.TryGetValue("矩形矩阵", out var results))
                foreach (var r in results)
                    UI_Out.M_instance.Output($"Q_ROW={r.Q_ROW} Q_COL={r.Q_COL} Q_Angle={r.Q_Angle}", Color.Black);
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new UI_Tool(args.Length > 0 ? args[0] : null));
        }
    }
}
