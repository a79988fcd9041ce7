/*
 * Lays out a set of rotated rectangle cells, can shift them by a linked pose, and publishes them
 * as regions and per-cell centre results. GetImage pulls the linked image and pose from the owning
 * job's variable space into inputImage and point1. DataUp stores the current pose as the reference
 * in templatePose. LoadFrom and ExeModule build a rigid transform from templatePose[0] to the
 * current pose and regenerate L_regions at the moved cell centres. ExeModule then draws the
 * regions, fills the job's ResultsDic under the module name and sets the region and status
 * outputs, with setmatrix and L_regions expected to line up by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using HalconDotNet;
using ViewWindow.Model;

namespace ZenviNo
{
    [System.Serializable]
    public class matrix
    {
          int index=0;
          double x_code = 100;
          double y_code = 100;
          double length1 = 200;
          double length2 = 400;
          double phi = 0;

        /// <summary>
        /// Phi is not set here and stays at its field value of 0 until assigned through the
        /// property.
        /// </summary>
        public matrix(int _index, double X, double Y, double Len1, double len2)
        {
            this.Index = _index;
            this.X_code = X;
            this.Y_code = Y;
            this.Length1 = Len1;
            this.Length2 = len2;
        }

        public int Index { get => index; set => index = value; }
        public double X_code { get => x_code; set => x_code = value; }
        public double Y_code { get => y_code; set => y_code = value; }
        public double Length1 { get => length1; set => length1 = value; }
        public double Length2 { get => length2; set => length2 = value; }
        public double Phi { get => phi; set => phi = value; }
    }

    [Serializable,Category("模块列表"),DisplayName("矩形矩阵")]
    public class Rematrix : ToolBase
    {
        /// <summary>
        /// Owning job, looked up by GetImage through GetJoeName when null; it is not serialized, so
        /// it is null again after loading.
        /// </summary>
        [NonSerialized]
        private Cthread unitCell;

        /// <summary>
        /// Regions collected on each ExeModule run for the region output; not serialized, so
        /// ExeModule recreates it when null.
        /// </summary>
        [NonSerialized]
        private List<HRegion> ModelHregion = new List<HRegion>();

        /// <summary>
        /// Current cell ROIs; LoadFrom and ExeModule replace them when a pose is followed.
        /// </summary>
        internal List<ROI> L_regions = new List<ROI>();

        /// <summary>
        /// Variable name of the linked image in the job's output space, set by the constructor.
        /// </summary>
        internal string Linkstring=null;

        /// <summary>
        /// Variable name of the linked pose; null means no pose link, and GetImage resets it to
        /// null when the lookup finds nothing.
        /// </summary>
        internal string Linkstring0=null;

        /// <summary>
        /// Raw value fetched for Linkstring0, read as either a List&lt;XYU&gt; or a single XYU.
        /// </summary>
        [NonSerialized]
        private object linkedPose = new object();




        internal int Selectindex = 0;

        internal double SelectRow = 100, SelectCol = 100, SelectLen1 = 200, SelectLen2 = 400;

        internal int RArraylen = 2, CArraylen = 2, rowOffset = 10, colOffset = 10;

        /// <summary>
        /// Linked poses; ExeModule takes L_result0[0] as the target pose of its transform.
        /// </summary>
        internal List<XYU> L_result0=new List<XYU>();

        internal XYU L_result1 = new XYU();



        /// <summary>
        /// Reference pose the cells were laid out against; only element 0 is read.
        /// </summary>
        internal List<XYU> templatePose = new List<XYU>();

        [NonSerialized]
        internal HImage inputImage = new HImage();

        /// <summary>
        /// Current pose copied from the first linked pose; a Point.X of exactly 0 means no pose is
        /// followed.
        /// </summary>
        internal XYU point1=new XYU();





        /// <summary>
        /// Cell definitions, matched by index with L_regions.
        /// </summary>
        internal List<matrix> setmatrix=new List<matrix>();


        internal List<HTuple> newExpectlenght1 = new List<HTuple>();
        internal List<HTuple> newExpectlenght2 = new List<HTuple>();
        internal List<HTuple> newExpectPhi = new List<HTuple>();
        /// <summary>
        /// The centre lists hold each cell's moved centre from the last transform, indexed like
        /// setmatrix.
        /// </summary>
        internal List<HTuple> newExpectCenterRow = new List<HTuple>();
        internal List<HTuple> newExpectCenterCol = new List<HTuple>();


        /// <summary>
        /// Not serialized; ExeModule builds a new one for every cell.
        /// </summary>
        [NonSerialized]
        private CommonResult commonResult = new CommonResult();
        /// <summary>
        /// Not serialized, so ExeModule recreates it when null.
        /// </summary>
        [NonSerialized]
        private List<CommonResult> ResultsList = new List<CommonResult>();

        /// <summary>
        /// Links the new module to the image of the job selected in the job tree, loads it, and
        /// sets the reference pose to the origin (0,0), so until DataUp runs a followed pose is
        /// measured from (0,0). Any failure, such as no selected node, is logged and leaves the
        /// fields at their defaults.
        /// </summary>
        public Rematrix()
        {
            try
            {
                Linkstring = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).GetoneImage();

                UI_Rematrix.Instance.linkControls1.Text = Linkstring;

                // GetImage needs Linkstring set first, and it also resolves unitCell.
                GetImage();

                var origin = new XYU();

                templatePose.Clear(); origin.Point.X = 0; origin.Point.Y = 0;

                templatePose.Add(origin);

              
            }
            catch (Exception ep)
            {
                Log.SaveError(ep);
            }
        }

        /// <summary>
        /// Takes the current pose as the new reference, so a later pose equal to it gives an
        /// identity transform and the cells stay where they were drawn. Nothing changes when no
        /// pose has been read. A new XYU is built, so later changes to point1 do not move the
        /// reference.
        /// </summary>
        internal void DataUp()
        {
            if (L_result0.Count != 0)
            {
                templatePose.Clear();

                XYU p = new XYU
                {
                    Point = { X = point1.Point.X, Y = point1.Point.Y },

                    U = point1.U
                };

                templatePose.Add(p);
            }


        }

        /// <summary>
        /// Refreshes inputImage and the followed pose from the job's variables. Any exception
        /// inside ends in one red message and keeps whatever fields were already updated.
        /// </summary>
        internal void GetImage()
        {
            try
            {

                if (unitCell == null)
                {
                    unitCell = GetJoeName();
                }

                if (Linkstring != null)
                {

                    // The data type chosen in the link control decides how the variable is looked
                    // up.
                    DataType typeid = UI_Rematrix.Instance.linkControls1.DataType;

                    inputImage = (HImage)unitCell.GeOutPutParamByName(Linkstring,typeid);//获取变量空间

                }
                if (Linkstring0 != null)
                {

                    DataType typeid = UI_Rematrix.Instance.linkControls2.DataType;

                    linkedPose = unitCell.GeOutPutParamByName(Linkstring0,typeid);

                    if (linkedPose==null)
                    {
                        UI_Out.M_instance.Output("链接模块不存在", Color.Red);

                        Linkstring0 = null;

                        UI_Rematrix.Instance.linkControls2.Text = "";

                    }
                    else//获取变量空间
                    {
                        // A list-typed link gives the poses directly and its first entry becomes
                        // point1; an empty list leaves point1 unchanged.
                        try
                        {
                            L_result0 = (List<XYU>)linkedPose;

                            if (L_result0.Count > 0)
                            {
                                point1.Point.X = L_result0[0].Point.X;

                                point1.Point.Y = L_result0[0].Point.Y;

                                point1.U = L_result0[0].U;
                            }

                        }
                        catch
                        {

                            // Any other value is cast to a single XYU; if that cast fails too, the
                            // outer catch reports it.
                            L_result1 = (XYU)linkedPose;

                            // A single pose replaces L_result0 with a list of just that pose, so
                            // L_result0[0] and point1 both hold the newest pose.
                            L_result0 = new List<XYU> { L_result1 };
                            point1.Point.X = L_result1.Point.X;

                            point1.Point.Y = L_result1.Point.Y;

                            point1.U = L_result1.U;
                        }

                       

                    }

                  

                }



                // The image is shown only while the editor is open and its selected job is this
                // module's job, so running another job does not replace the editor view.
                if (inputImage != null)
                {
                    if (UI_Rematrix.Instance.Visible)
                    {
                        if (unitCell.jobName == Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                        {
                            UI_Rematrix.Instance.hWindow_Final1.HobjectToHimage(inputImage);
                        }
                    }
                }

            }
            catch
            {
                UI_Out.M_instance.Output("获取对象失败", Color.Red);
            }
        }
        /// <summary>
        /// Clears the stored per-cell values, moves the cells by the pose change from
        /// templatePose[0] to point1, then shows them in the editor and calls LoadVariable(1). The
        /// display and LoadVariable still run when the transform throws, showing L_regions as they
        /// stand.
        /// </summary>
        internal void LoadFrom()
        {
            try
            {
                if (newExpectlenght1 != null) newExpectlenght1.Clear(); else newExpectlenght1 = new List<HTuple>();
                if (newExpectlenght2 != null) newExpectlenght2.Clear(); else newExpectlenght2 = new List<HTuple>();
                if (newExpectPhi != null) newExpectPhi.Clear(); else newExpectPhi = new List<HTuple>();
                if (newExpectCenterRow != null) newExpectCenterRow.Clear(); else newExpectCenterRow = new List<HTuple>();
                if (newExpectCenterCol != null) newExpectCenterCol.Clear(); else newExpectCenterCol = new List<HTuple>();

                // Example: reference (100,100, angle 0) and point1 (110,120, angle 0) give a pure
                // shift, so a cell stored at X_code 200, Y_code 300 is redrawn at row 210, column
                // 320. With X exactly 0, L_regions is left as it was.
                if (point1.Point.X!=0)
                {
                    HOperatorSet.VectorAngleToRigid(templatePose[0].Point.X, templatePose[0].Point.Y,
                   templatePose[0].U, point1.Point.X, point1.Point.Y,
                   point1.U, out HTuple vectorToRigid);

                    for (int i = 0; i < L_regions.Count; i++)
                    {
                        HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[7], L_regions[i].getColsData()[7],
                  out HTuple rowsTransdata, out HTuple columnsTransdata);

                        HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[9], L_regions[i].getColsData()[9],
                  out HTuple rowsTransdata1, out HTuple columnsTransdata1);

                        HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[4], L_regions[i].getColsData()[4],
                 out HTuple rowsTransdata2, out HTuple columnsTransdata2);

                        // The centre comes from setmatrix rather than from the ROI, so each run
                        // starts from the stored cell centre; index i needs setmatrix to have at
                        // least as many entries as L_regions.
                        HOperatorSet.AffineTransPixel(vectorToRigid, setmatrix[i].X_code, setmatrix[i].Y_code, out HTuple centerRow, out HTuple centerCol);
                        newExpectCenterRow.Add(centerRow);
                        newExpectCenterCol.Add(centerCol);
                    }

                    // Regions are regenerated only when some already exist, each cell i at its
                    // stored centre moved by the pose change (newExpectCenterRow[i], newExpectCenterCol[i]).
                    if (L_regions.Count != 0)
                    {
                        L_regions.Clear();

                        // This loop runs over setmatrix but reads centres filled once per old ROI,
                        // so the two counts must match or the out-of-range exception is logged.
                        for (int i = 0; i < setmatrix.Count; i++)
                        {
                            UI_Rematrix.Instance.hWindow_Final1.viewWindow.genRect2(newExpectCenterRow[i], newExpectCenterCol[i], setmatrix[i].Phi, setmatrix[i].Length1, setmatrix[i].Length2, ref L_regions);

                        }
                    }
                }


            }
            catch (Exception ep)
            {
                Log.SaveError(ep);
            }


            // Runs even after an exception, so the editor shows the current L_regions.
            UI_Rematrix.Instance.hWindow_Final1.viewWindow.displayROI(L_regions);

            UI_Rematrix.Instance.LoadVariable(1);



        }

        /// <summary>
        /// Returns false with a message when the editor instance is missing or the image is
        /// unusable, false with status output false on any exception, and true otherwise.
        /// </summary>
        public override bool ExeModule()
        {
            try
            {
                if (ModelHregion == null) ModelHregion = new List<HRegion>(); else ModelHregion.Clear();

                if (UI_Rematrix.Instance==null)
                {
                    UI_Out.M_instance.OutputMsg("未实例，需要重新配置参数", Color.Red);

                    return false;
                }


                GetImage();


                // A missing or empty image stops the run before any results or outputs are touched.
                if (inputImage == null || !inputImage.IsInitialized())
                {
                    UI_Out.M_instance.Output("输入图像有误", Color.Red);

                    return false;
                }


                if (inputImage != null && inputImage.IsInitialized())
                {

                  

                    if (UI_Rematrix.Instance.Visible)
                        UI_Rematrix.Instance.hWindow_Final1.HobjectToHimage(inputImage);


                  // Results go into ResultsList, which is registered in ResultsDic under the
                  // module name; an existing entry is cleared here and replaced at the end of the
                  // run.
                  if (ResultsList == null) ResultsList = new List<CommonResult>(); else
                    if (ResultsList.Count>0) ResultsList.Clear();

                    if (unitCell.ResultsDic == null)
                        unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();



                    if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                    {
                        unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                    }
                    else
                    {
                        unitCell.ResultsDic[ModuleParam.ModuleName].Clear();

                    }


                    // Same zero-X convention as LoadFrom; when followed, the transform is built
                    // from the first linked pose in L_result0, and each region is laid again at its
                    // cell's stored centre moved by it.
                    if (point1.Point.X !=0)
                    {
                        newExpectCenterRow.Clear(); newExpectCenterCol.Clear();
                        List<ROI> moved = new List<ROI>();
                        for (int i = 0; i < L_regions.Count; i++)
                        {
                            // Unlike LoadFrom, the target pose is L_result0[0], which GetImage
                            // keeps equal to point1 when it has at least one pose.
                            HOperatorSet.VectorAngleToRigid(templatePose[0].Point.X, templatePose[0].Point.Y,
                     templatePose[0].U, L_result0[0].Point.X, L_result0[0].Point.Y,
                   L_result0[0].U, out HTuple vectorToRigid);


                            HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[7], L_regions[i].getColsData()[7],
                        out HTuple rowsTransdata, out HTuple columnsTransdata);

                            HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[9], L_regions[i].getColsData()[9],
                          out HTuple rowsTransdata1, out HTuple columnsTransdata1);

                            HOperatorSet.AffineTransPixel(vectorToRigid, L_regions[i].getRowsData()[4], L_regions[i].getColsData()[4],
                     out HTuple rowsTransdata2, out HTuple columnsTransdata2);

                            HOperatorSet.AffineTransPixel(vectorToRigid, setmatrix[i].X_code, setmatrix[i].Y_code, out HTuple centerRow, out HTuple centerCol);
                            newExpectCenterRow.Add(centerRow);
                            newExpectCenterCol.Add(centerCol);
                            // New ROIs go to a separate list that replaces L_regions only after
                            // every cell is laid, so the loop reads the old ROIs throughout and an
                            // exception leaves L_regions untouched.
                            UI_Rematrix.Instance.hWindow_Final1.viewWindow.genRect2(centerRow, centerCol, setmatrix[i].Phi, setmatrix[i].Length1, setmatrix[i].Length2, ref moved);
                        }
                        L_regions = moved;
                    }

                    for (int i = 0; i < L_regions.Count; i++)
                    {

                        // When the editor is closed, regions are drawn in the job's image window
                        // only if Solution.starfrom is set and Operatoolrun is false.
                        if (UI_Rematrix.Instance.Visible)
                             UI_Rematrix.Instance.hWindow_Final1.DispObj(L_regions[i].getRegion(), "#f300f0");
                        else
                        {
                            if (Solution.starfrom)
                            {
                                if (!Operatoolrun)
                                {
                                    GetImageWindowControl().hwc_imageWindow.DispObj(L_regions[i].getRegion(), "#f300f0");
                                }

                            }
                        }

                        // Every region is collected for the output, whether drawn or not.
                        ModelHregion.Add(L_regions[i].getRegion());
                    }
                    // Each result takes the cell's centre, moved when a pose is followed (X_code into
                    // the row field, Y_code into the column field), with the cell's Phi as the angle.
                    for (int i = 0; i < setmatrix.Count; i++)
                    {
                        // A new object per cell, since the list keeps references.
                        commonResult = new CommonResult();
                        commonResult.ProjectId = ModuleParam.ProjectID;
                        commonResult.Tooltype = ModuleParam.tooltype;

                        // With a pose followed, newExpectCenterRow has one entry per old ROI, so a
                        // longer setmatrix throws here and the run ends with status false.
                        commonResult.Q_ROW = point1.Point.X != 0 ? (double)newExpectCenterRow[i] : setmatrix[i].X_code;
                        commonResult.Q_COL = point1.Point.X != 0 ? (double)newExpectCenterCol[i] : setmatrix[i].Y_code;
                        commonResult.Q_Angle = setmatrix[i].Phi;

                        ResultsList.Add(commonResult);
                    }
                    // When the key already existed, this swaps the cleared old list for the filled
                    // one.
                    unitCell.ResultsDic[ModuleParam.ModuleName] = ResultsList;
                    // All cell regions are published as one list.
                    AddOutPutParam("矩阵区域", DataType.Hregion.ToString(), ModelHregion);


                    AddOutPutParam("模块运行状态", DataType.Num.ToString(), true);

                }

                return true;
            }
            catch (Exception ep)
            {
                Log.SaveError(ep);
                // The false status is published even when the region output was not updated in
                // this run.
                AddOutPutParam("模块运行状态", DataType.Num.ToString(), false);

                return false;
            }
        }

    }
}
