/*
 * Drives the whole program through its windows: each test starts the main window with Job1, a
 * blank image and the pose "200,300,0", opens the editor with 编辑 and clicks buttons by their text.
 * Array runs the modal array dialog by hooking Application.Idle, because ShowDialog blocks the
 * click until the dialog closes. Parallel runs are off because the main window, the editor and the
 * job registry are reached through static instances. The tests check linking, grid layout, the
 * base pose, and how a pose change moves regions and results in the editor and at run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HalconDotNet;
using Xunit;
using ZenviNo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RematrixTests
{
    // The start as the program runs it: Job1 with an image and the poses "200,300,0", the editor, the step.
    static UI_Tool Start()
    {
        // A new Cthread named Job1 replaces the older job of that name, so each test starts from
        // fresh outputs.
        var tool = new UI_Tool(null);
        // Showing the window matters because PerformClick clicks only a control that can be
        // selected, which needs it visible.
        tool.Show();
        return tool;
    }

    static void Click(Control root, string text)
    {
        var controls = new List<Control> { root };
        // This is a breadth-first walk. The list grows while the index loop runs, so children
        // appended at the end are visited too.
        for (int i = 0; i < controls.Count; i++) controls.AddRange(controls[i].Controls.Cast<Control>());
        // Single throws if no button or more than one button carries the text.
        controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
    }

    static UI_Rematrix Edit(UI_Tool tool)
    {
        Click(tool, "编辑");
        // If the previous editor was closed and disposed, the host builds a new one, so this may
        // be a different instance than before.
        return UI_Rematrix.Instance;
    }

    // 阵列 in the editor, then 确认执行 and 确认 in the modal dialog it opens.
    static UI_Array Array(UI_Rematrix editor, Action<UI_Array> beforeConfirm = null)
    {
        UI_Array dialog = null;
        EventHandler idle = null;
        idle = (s, e) =>
        {
            // The handler removes itself first so it runs once. It runs when the dialog's modal
            // loop first goes idle, after the dialog is shown.
            Application.Idle -= idle;
            dialog = UI_Array.Instance;
            Click(dialog, "确认执行");
            beforeConfirm?.Invoke(dialog);
            Click(dialog, "确认");
        };
        Application.Idle += idle;
        Click(editor, "阵列");
        // The handler has assigned dialog by now, since Click returns only after ShowDialog ends.
        return dialog;
    }

    // 跟随位置 = 定位.位置, 更新基准 at the pose 200,300,0, then the default 2×2 grid.
    static void FollowThePoseAndLayAGrid(Rematrix step, UI_Rematrix editor)
    {
        // Assigning the link from code fetches nothing, so GetImage is called by hand.
        step.Linkstring0 = "定位.位置";
        step.GetImage();
        Click(editor, "更新基准");
        Array(editor);
    }

    static void SetPoses(UI_Tool tool, string poses) => tool.poseBox.Text = poses;

    /// <summary>
    /// Handle 4 is the centre. Each indexer result converts implicitly to double.
    /// </summary>
    static (double Row, double Col) Centre(ViewWindow.Model.ROI roi) => (roi.getRowsData()[4], roi.getColsData()[4]);

    [Fact]
    public void CreatingTheStepLinksAndFetchesTheJobsFirstImage()
    {
        var tool = Start();
        Assert.Equal("图像采集.图像", tool.step.Linkstring);
        Assert.Same(tool.job.GeOutPutParamByName("图像采集.图像", DataType.Himage), tool.step.inputImage);
    }

    [Fact]
    public void GetImageFollowsThePoseLinkedAndDropsALinkThatDoesNotExist()
    {
        var tool = Start();
        var step = tool.step;
        // With "定位.位置", point1 takes the first pose. The list link further down also yields its
        // first pose, and an unknown link clears Linkstring0 to null.
        SetPoses(tool, "50,60,0.1;70,80,0.2");
        step.Linkstring0 = "定位.位置";
        step.GetImage();
        Assert.Equal((50.0, 60.0, 0.1), (step.point1.Point.X, step.point1.Point.Y, step.point1.U));

        SetPoses(tool, "200,300,0.5;10,20,0");
        step.Linkstring0 = "定位.位置列表";
        step.GetImage();
        Assert.Equal((200.0, 300.0, 0.5), (step.point1.Point.X, step.point1.Point.Y, step.point1.U));

        step.Linkstring0 = "定位.不存在";
        step.GetImage();
        Assert.Null(step.Linkstring0);
    }

    [Fact]
    public void ArrayLaysTheGridFromTheSelectedCellAndAppendsItsCells()
    {
        var tool = Start();
        var step = tool.step;
        var editor = Edit(tool);
        step.SelectRow = 100; step.SelectCol = 50;
        // This lays out 2 rows by 3 columns, stepping 10 in row and 20 in column from (100, 50):
        // rows 100 and 110 against columns 50, 70 and 90, in row-major order.
        step.RArraylen = 2; step.CArraylen = 3; step.rowOffset = 10; step.colOffset = 20;
        var grid = new List<(object, object)>();
        // The dialog's grid is read before 确认 closes the dialog.
        Array(editor, dialog => grid = dialog.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => (r.Cells[1].Value, r.Cells[2].Value)).ToList());
        Assert.Equal(new List<(object, object)> { (100.0, 50.0), (100.0, 70.0), (100.0, 90.0), (110.0, 50.0), (110.0, 70.0), (110.0, 90.0) }, grid);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, step.setmatrix.Select(m => m.Index));
        Assert.Equal(6, editor.dataGridView1.Rows.Count);
        Assert.Equal(6, step.L_regions.Count);

        // Selecting the cell at (110, 70) in the editor makes the next array start there.
        typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(editor.dataGridView1, new object[] { new DataGridViewCellEventArgs(0, 4) });
        // A 1×1 array appends a single cell, so the new cell gets index 6.
        step.RArraylen = 1; step.CArraylen = 1;
        Array(editor);
        Assert.Equal((6, 110.0, 70.0), (step.setmatrix[6].Index, step.setmatrix[6].X_code, step.setmatrix[6].Y_code));
        Assert.Equal((110.0, 70.0), Centre(step.L_regions[6]));
        Assert.Equal(7, editor.dataGridView1.Rows.Count);
    }

    [Fact]
    public void DataUpRecordsTheFollowedPoseOnlyWhenOneIsLinked()
    {
        var tool = Start();
        var step = tool.step;
        var editor = Edit(tool);
        Click(editor, "更新基准");
        // With no pose linked, 更新基准 records a zero pose.
        Assert.Equal((0.0, 0.0, 0.0), (step.templatePose[0].Point.X, step.templatePose[0].Point.Y, step.templatePose[0].U));

        step.Linkstring0 = "定位.位置";
        step.GetImage();
        Click(editor, "更新基准");
        Assert.Equal((200.0, 300.0, 0.0), (step.templatePose[0].Point.X, step.templatePose[0].Point.Y, step.templatePose[0].U));
    }

    [Fact]
    public void OpeningTheEditorMovesTheCellsByThePoseChangeOnce()
    {
        var tool = Start();
        var step = tool.step;
        var editor = Edit(tool);
        FollowThePoseAndLayAGrid(step, editor);
        var cells = step.setmatrix.Select(m => (m.X_code, m.Y_code)).ToList();

        // The pose moves from (200, 300) to (230, 290) with the angle unchanged, so every cell
        // should shift by +30 in row and -10 in column when the editor reloads.
        SetPoses(tool, "230,290,0");
        editor.Close();
        Edit(tool);
        var moved = cells.Select(c => (c.X_code + 30, c.Y_code - 10)).ToList();
        Assert.Equal(moved, step.L_regions.Select(Centre));
        // Calling LoadFrom again must not shift the cells a second time.
        step.LoadFrom();
        Assert.Equal(moved, step.L_regions.Select(Centre));
    }

    [Fact]
    public void RunPublishesARegionAndAResultPerCellAndFailsWithoutTheImage()
    {
        var tool = Start();
        var step = tool.step;
        var editor = Edit(tool);
        // The default array lays 4 cells, so the run should publish 4 regions, one result per
        // cell, and a true status.
        Array(editor);
        editor.Close();
        Click(tool, "运行");
        Assert.Equal(4, ((List<HRegion>)tool.job.GeOutPutParamByName("矩形矩阵.矩阵区域", DataType.Hregion)).Count);
        Assert.Equal(step.setmatrix.Select(m => (m.X_code, m.Y_code)), tool.job.ResultsDic["矩形矩阵"].Select(r => (r.Q_ROW, r.Q_COL)));
        Assert.Equal(true, tool.job.GeOutPutParamByName("矩形矩阵.模块运行状态", DataType.Num));

        // An unknown image link, or no link with an image that is not initialized, makes ExeModule
        // return false.
        step.Linkstring = "图像采集.不存在";
        Assert.False(step.ExeModule());
        step.Linkstring = null;
        step.inputImage = new HImage();
        Assert.False(step.ExeModule());
    }

    [Fact]
    public void RunMovesTheRegionsAndResultsByTheLinkedPoseChange()
    {
        var tool = Start();
        var step = tool.step;
        var editor = Edit(tool);
        FollowThePoseAndLayAGrid(step, editor);
        editor.Close();
        // Here the move comes from the run alone, without reopening the editor.
        var moved = step.setmatrix.Select(m => (m.X_code + 30, m.Y_code - 10)).ToList();
        SetPoses(tool, "230,290,0");
        Click(tool, "运行");
        Assert.Equal(moved, tool.job.ResultsDic["矩形矩阵"].Select(r => (r.Q_ROW, r.Q_COL)));
        Assert.Equal(moved, step.L_regions.Select(Centre));
    }
}
