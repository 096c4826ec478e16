namespace GALNOREL.ClientData.Controls
{
    partial class AccountsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.userName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.password = new DevExpress.XtraGrid.Columns.GridColumn();
            this.siteUrl = new DevExpress.XtraGrid.Columns.GridColumn();
            this.deviceLastRun = new DevExpress.XtraGrid.Columns.GridColumn();
            this.deviceHistoryLastRun = new DevExpress.XtraGrid.Columns.GridColumn();
            this.softwareHistoryLastRun = new DevExpress.XtraGrid.Columns.GridColumn();
            this.status = new DevExpress.XtraGrid.Columns.GridColumn();
            this.progress = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.EmbeddedNavigator.Buttons.Append.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.EndEdit.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.First.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.Last.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.Next.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.NextPage.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.Prev.Enabled = false;
            this.gridControl.EmbeddedNavigator.Buttons.PrevPage.Enabled = false;
            this.gridControl.Location = new System.Drawing.Point(0, 0);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new System.Drawing.Size(842, 546);
            this.gridControl.TabIndex = 0;
            this.gridControl.UseEmbeddedNavigator = true;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.userName,
            this.password,
            this.siteUrl,
            this.deviceLastRun,
            this.deviceHistoryLastRun,
            this.softwareHistoryLastRun,
            this.status,
            this.progress});
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.EditingMode = DevExpress.XtraGrid.Views.Grid.GridEditingMode.EditForm;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsEditForm.ActionOnModifiedRowChange = DevExpress.XtraGrid.Views.Grid.EditFormModifiedAction.Save;
            this.gridView.OptionsEditForm.EditFormColumnCount = 2;
            this.gridView.OptionsEditForm.ShowOnDoubleClick = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsEditForm.ShowUpdateCancelPanel = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.EditFormShowing += new DevExpress.XtraGrid.Views.Grid.EditFormShowingEventHandler(this.gridView_EditFormShowing);
            this.gridView.RowDeleting += new DevExpress.Data.RowDeletingEventHandler(this.gridView_RowDeleting);
            this.gridView.RowDeleted += new DevExpress.Data.RowDeletedEventHandler(this.gridView_RowDeleted);
            this.gridView.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.gridView_ValidateRow);
            // 
            // userName
            // 
            this.userName.FieldName = "UserName";
            this.userName.MinWidth = 25;
            this.userName.Name = "userName";
            this.userName.Visible = true;
            this.userName.VisibleIndex = 0;
            this.userName.Width = 94;
            // 
            // password
            // 
            this.password.Caption = "Password";
            this.password.FieldName = "UpdatePassword";
            this.password.MinWidth = 25;
            this.password.Name = "password";
            this.password.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.True;
            this.password.Width = 94;
            // 
            // siteUrl
            // 
            this.siteUrl.FieldName = "SiteUrl";
            this.siteUrl.MinWidth = 25;
            this.siteUrl.Name = "siteUrl";
            this.siteUrl.OptionsEditForm.ColumnSpan = 2;
            this.siteUrl.OptionsEditForm.StartNewRow = true;
            this.siteUrl.OptionsEditForm.UseEditorColRowSpan = false;
            this.siteUrl.Visible = true;
            this.siteUrl.VisibleIndex = 1;
            this.siteUrl.Width = 94;
            // 
            // deviceLastRun
            // 
            this.deviceLastRun.Caption = "Device LastRun";
            this.deviceLastRun.DisplayFormat.FormatString = "g";
            this.deviceLastRun.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deviceLastRun.FieldName = "DeviceLastRun";
            this.deviceLastRun.MinWidth = 25;
            this.deviceLastRun.Name = "deviceLastRun";
            this.deviceLastRun.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.deviceLastRun.Visible = true;
            this.deviceLastRun.VisibleIndex = 2;
            this.deviceLastRun.Width = 94;
            // 
            // deviceHistoryLastRun
            // 
            this.deviceHistoryLastRun.Caption = "Device History LastRun";
            this.deviceHistoryLastRun.DisplayFormat.FormatString = "g";
            this.deviceHistoryLastRun.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deviceHistoryLastRun.FieldName = "DeviceHistoryLastRun";
            this.deviceHistoryLastRun.MinWidth = 25;
            this.deviceHistoryLastRun.Name = "deviceHistoryLastRun";
            this.deviceHistoryLastRun.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.deviceHistoryLastRun.Visible = true;
            this.deviceHistoryLastRun.VisibleIndex = 3;
            this.deviceHistoryLastRun.Width = 94;
            // 
            // softwareHistoryLastRun
            // 
            this.softwareHistoryLastRun.Caption = "Software History LastRun";
            this.softwareHistoryLastRun.DisplayFormat.FormatString = "g";
            this.softwareHistoryLastRun.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.softwareHistoryLastRun.FieldName = "SoftwareHistoryLastRun";
            this.softwareHistoryLastRun.MinWidth = 25;
            this.softwareHistoryLastRun.Name = "softwareHistoryLastRun";
            this.softwareHistoryLastRun.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.softwareHistoryLastRun.Visible = true;
            this.softwareHistoryLastRun.VisibleIndex = 4;
            this.softwareHistoryLastRun.Width = 94;
            // 
            // status
            // 
            this.status.FieldName = "Status";
            this.status.MinWidth = 25;
            this.status.Name = "status";
            this.status.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.status.Visible = true;
            this.status.VisibleIndex = 5;
            this.status.Width = 94;
            // 
            // progress
            // 
            this.progress.FieldName = "Progress";
            this.progress.MinWidth = 25;
            this.progress.Name = "progress";
            this.progress.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.progress.Width = 94;
            // 
            // AccountsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.gridControl);
            this.Name = "AccountsControl";
            this.Size = new System.Drawing.Size(842, 546);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn userName;
        private DevExpress.XtraGrid.Columns.GridColumn siteUrl;
        private DevExpress.XtraGrid.Columns.GridColumn status;
        private DevExpress.XtraGrid.Columns.GridColumn progress;
        private DevExpress.XtraGrid.Columns.GridColumn password;
        private DevExpress.XtraGrid.Columns.GridColumn deviceLastRun;
        private DevExpress.XtraGrid.Columns.GridColumn deviceHistoryLastRun;
        private DevExpress.XtraGrid.Columns.GridColumn softwareHistoryLastRun;
    }
}
