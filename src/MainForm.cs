/*
 * Edits a city database kept in a SQLite file, and the comma-separated Weather.CityList registry
 * value that chooses which of its cities are shown, all from one tabbed Windows Forms screen. A
 * one-shot timer runs InitDatabase after the form appears. InitDatabase fills the country lists,
 * then the US and world list views from one ordered query, then the Current view, which looks up
 * each registry code in the database. The ADD and SET menu items and the shared Delete context
 * menu act according to the selected tab index, so the PAGE_ constants must match the tab order;
 * on the Current tab the same items move a city up or down. Writes call UnlockDB before opening a
 * connection, and the list views are patched in place instead of reloaded. DBSerialization saves
 * the shown cities to a storage-card file, and DoRestore reads them back, inserting missing cities
 * and re-adding their codes.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SQLite;
using Microsoft.Win32;

namespace HTCWeatherMaster
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Tab indices in the order the pages are added to tabControl1 in InitializeComponent:
        /// Current, United States, World-Wide, Countries, Auto-Config, About. AddButton_Click,
        /// SetButton_Click, DELButton_Click and tabControl1_SelectedIndexChanged compare
        /// SelectedIndex with these values, so reordering the tabs requires changing these values
        /// too.
        /// </summary>
        public const int PAGE_CURRENT = 0;
        public const int PAGE_US = 1;
        public const int PAGE_WORLDWIDE = 2;
        public const int PAGE_COUNTRY = 3;
        public const int PAGE_AUTOCONFIG = 4;
        public const int PAGE_ABOUT = 5;

        /// <summary>
        /// The database file that every query opens. UnlockDB and LockDB change its attributes
        /// around writes, and InitDatabase stops early if the file is missing.
        /// </summary>
        private static string FilePath = @"\Windows\2330fc3c_manila";
        /// <summary>
        /// The file that SaveCitiesToStorageCard writes and DoRestore reads.
        /// </summary>
        private static string AutoConfigPath = @"\Storage Card\HTCWMAC.XML";
        /// <summary>
        /// A cache database that MainForm_Load deletes when the form loads.
        /// </summary>
        private static string CachePath = @"\Application Data\HTC\databases\forecast_cache.db";
        /// <summary>
        /// This is FilePath with the "-journal" suffix, which is the name SQLite gives the rollback
        /// journal of that database; MainForm_Load deletes it.
        /// </summary>
        private static string JournalPath = @"\Windows\2330fc3c_manila-journal";

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage USPage;
        private System.Windows.Forms.TabPage WorldWidePage;
        private System.Windows.Forms.MenuItem AddButton;
        private System.Windows.Forms.MenuItem SetButton;
        private System.Windows.Forms.ComboBox cbState;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox tbCity;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage CountryPage;
        private System.Windows.Forms.TextBox tbACity;
        private System.Windows.Forms.TextBox tbAState;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbACountry;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox tbACode;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ContextMenu DELContextMenu;
        private System.Windows.Forms.MenuItem DELButton;
        private System.Windows.Forms.ListBox lbCountry;
        private System.Windows.Forms.TextBox tbNewCountry;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage AutoSetPage;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TabPage AboutPage;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox HelpBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TabPage CurrnetPage;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ListView lvCurrentCities;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView lvUSCities;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ListView lvWorldCities;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ContextMenu CurDelContextMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox tbZipCode;
        /// <summary>
        /// InitializeComponent enables this timer with a 250 ms interval; its first tick loads the
        /// data and turns the timer off.
        /// </summary>
        private System.Windows.Forms.Timer LoadTimer;
        private System.Windows.Forms.ProgressBar LoadingBar;
        private System.Windows.Forms.Label LoadingLabel;
        private System.Data.DataSet SQLCityList;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer components container only when disposing is true, meaning the call
        /// came from Dispose() and not from finalization. It then lets the base form release its
        /// own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.AddButton = new System.Windows.Forms.MenuItem();
            this.SetButton = new System.Windows.Forms.MenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.CurrnetPage = new System.Windows.Forms.TabPage();
            this.lvCurrentCities = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.CurDelContextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label15 = new System.Windows.Forms.Label();
            this.USPage = new System.Windows.Forms.TabPage();
            this.tbZipCode = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.lvUSCities = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.DELContextMenu = new System.Windows.Forms.ContextMenu();
            this.DELButton = new System.Windows.Forms.MenuItem();
            this.cbState = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbCity = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.WorldWidePage = new System.Windows.Forms.TabPage();
            this.lvWorldCities = new System.Windows.Forms.ListView();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbACode = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbACity = new System.Windows.Forms.TextBox();
            this.tbAState = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cbACountry = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CountryPage = new System.Windows.Forms.TabPage();
            this.lbCountry = new System.Windows.Forms.ListBox();
            this.tbNewCountry = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.AutoSetPage = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.btnRestore = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.AboutPage = new System.Windows.Forms.TabPage();
            this.LoadingBar = new System.Windows.Forms.ProgressBar();
            this.LoadingLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.HelpBox = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.LoadTimer = new System.Windows.Forms.Timer();
            this.tabControl1.SuspendLayout();
            this.CurrnetPage.SuspendLayout();
            this.USPage.SuspendLayout();
            this.WorldWidePage.SuspendLayout();
            this.CountryPage.SuspendLayout();
            this.AutoSetPage.SuspendLayout();
            this.AboutPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.AddButton);
            this.mainMenu1.MenuItems.Add(this.SetButton);
            // 
            // AddButton
            // 
            this.AddButton.Text = "ADD";
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // SetButton
            // 
            this.SetButton.Text = "SET";
            this.SetButton.Click += new System.EventHandler(this.SetButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.CurrnetPage);
            this.tabControl1.Controls.Add(this.USPage);
            this.tabControl1.Controls.Add(this.WorldWidePage);
            this.tabControl1.Controls.Add(this.CountryPage);
            this.tabControl1.Controls.Add(this.AutoSetPage);
            this.tabControl1.Controls.Add(this.AboutPage);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // CurrnetPage
            // 
            this.CurrnetPage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.CurrnetPage.Controls.Add(this.lvCurrentCities);
            this.CurrnetPage.Controls.Add(this.label15);
            this.CurrnetPage.Location = new System.Drawing.Point(0, 0);
            this.CurrnetPage.Name = "CurrnetPage";
            this.CurrnetPage.Size = new System.Drawing.Size(240, 245);
            this.CurrnetPage.Text = "Current";
            // 
            // lvCurrentCities
            // 
            this.lvCurrentCities.Columns.Add(this.columnHeader1);
            this.lvCurrentCities.Columns.Add(this.columnHeader2);
            this.lvCurrentCities.ContextMenu = this.CurDelContextMenu;
            this.lvCurrentCities.FullRowSelect = true;
            this.lvCurrentCities.Location = new System.Drawing.Point(8, 47);
            this.lvCurrentCities.Name = "lvCurrentCities";
            this.lvCurrentCities.Size = new System.Drawing.Size(225, 194);
            this.lvCurrentCities.TabIndex = 4;
            this.lvCurrentCities.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "City";
            this.columnHeader1.Width = 90;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "AccuWeather Code";
            this.columnHeader2.Width = 200;
            // 
            // CurDelContextMenu
            // 
            this.CurDelContextMenu.MenuItems.Add(this.menuItem1);
            this.CurDelContextMenu.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "DELETE";
            this.menuItem1.Click += new System.EventHandler(this.CurDeleteClicked);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "DELETE ALL";
            this.menuItem2.Click += new System.EventHandler(this.CurDeleteAllClicked);
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(13, 11);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(208, 33);
            this.label15.Text = "Below you will find the list of cities currently being shown in TF3D.";
            // 
            // USPage
            // 
            this.USPage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.USPage.Controls.Add(this.tbZipCode);
            this.USPage.Controls.Add(this.label16);
            this.USPage.Controls.Add(this.lvUSCities);
            this.USPage.Controls.Add(this.cbState);
            this.USPage.Controls.Add(this.label3);
            this.USPage.Controls.Add(this.label2);
            this.USPage.Controls.Add(this.tbCity);
            this.USPage.Controls.Add(this.label1);
            this.USPage.Location = new System.Drawing.Point(0, 0);
            this.USPage.Name = "USPage";
            this.USPage.Size = new System.Drawing.Size(232, 242);
            this.USPage.Text = "United States";
            // 
            // tbZipCode
            // 
            this.tbZipCode.Location = new System.Drawing.Point(87, 95);
            this.tbZipCode.Name = "tbZipCode";
            this.tbZipCode.Size = new System.Drawing.Size(142, 21);
            this.tbZipCode.TabIndex = 30;
            this.tbZipCode.GotFocus += new System.EventHandler(this.tbZipCode_GotFocus);
            this.tbZipCode.LostFocus += new System.EventHandler(this.tbZipCode_LostFocus);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(11, 95);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(70, 25);
            this.label16.Text = "Zip Code:";
            // 
            // lvUSCities
            // 
            this.lvUSCities.Columns.Add(this.columnHeader3);
            this.lvUSCities.Columns.Add(this.columnHeader4);
            this.lvUSCities.Columns.Add(this.columnHeader5);
            this.lvUSCities.ContextMenu = this.DELContextMenu;
            this.lvUSCities.FullRowSelect = true;
            this.lvUSCities.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvUSCities.Location = new System.Drawing.Point(8, 123);
            this.lvUSCities.Name = "lvUSCities";
            this.lvUSCities.Size = new System.Drawing.Size(225, 119);
            this.lvUSCities.TabIndex = 23;
            this.lvUSCities.View = System.Windows.Forms.View.Details;
            this.lvUSCities.SelectedIndexChanged += new System.EventHandler(this.lvUSCities_SelectedIndexChanged);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "State";
            this.columnHeader3.Width = 50;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "City";
            this.columnHeader4.Width = 150;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "AccuWeather Code";
            this.columnHeader5.Width = 100;
            // 
            // DELContextMenu
            // 
            this.DELContextMenu.MenuItems.Add(this.DELButton);
            // 
            // DELButton
            // 
            this.DELButton.Text = "Delete";
            this.DELButton.Click += new System.EventHandler(this.DELButton_Click);
            // 
            // cbState
            // 
            this.cbState.Items.Add("ALABAMA (AL)");
            this.cbState.Items.Add("ALASKA (AK)");
            this.cbState.Items.Add("ARIZONA (AZ)");
            this.cbState.Items.Add("ARKANSAS (AR)");
            this.cbState.Items.Add("CALIFORNIA (CA)");
            this.cbState.Items.Add("COLORADO (CO)");
            this.cbState.Items.Add("CONNECTICUT (CT)");
            this.cbState.Items.Add("DELAWARE (DE)");
            this.cbState.Items.Add("DISTRICT OF COLUMBIA (DC)");
            this.cbState.Items.Add("FLORIDA (FL)");
            this.cbState.Items.Add("GEORGIA (GA)");
            this.cbState.Items.Add("HAWAII (HI)");
            this.cbState.Items.Add("IDAHO (ID)");
            this.cbState.Items.Add("ILLINOIS (IL)");
            this.cbState.Items.Add("INDIANA (IN)");
            this.cbState.Items.Add("IOWA (IA)");
            this.cbState.Items.Add("KANSAS (KS)");
            this.cbState.Items.Add("KENTUCKY (KY)");
            this.cbState.Items.Add("LOUISIANA (LA)");
            this.cbState.Items.Add("MAINE (ME)");
            this.cbState.Items.Add("MARYLAND (MD)");
            this.cbState.Items.Add("MASSACHUSETTS (MA)");
            this.cbState.Items.Add("MICHIGAN (MI)");
            this.cbState.Items.Add("MINNESOTA (MN)");
            this.cbState.Items.Add("MISSISSIPPI (MS)");
            this.cbState.Items.Add("MISSOURI (MO)");
            this.cbState.Items.Add("MONTANA (MT)");
            this.cbState.Items.Add("NEBRASKA (NE)");
            this.cbState.Items.Add("NEVADA (NV)");
            this.cbState.Items.Add("NEW HAMPSHIRE (NH)");
            this.cbState.Items.Add("NEW JERSEY (NJ)");
            this.cbState.Items.Add("NEW MEXICO (NM)");
            this.cbState.Items.Add("NEW YORK (NY)");
            this.cbState.Items.Add("NORTH CAROLINA (NC)");
            this.cbState.Items.Add("NORTH DAKOTA (ND)");
            this.cbState.Items.Add("OHIO (OH)");
            this.cbState.Items.Add("OKLAHOMA (OK)");
            this.cbState.Items.Add("OREGON (OR)");
            this.cbState.Items.Add("PENNSYLVANIA (PA)");
            this.cbState.Items.Add("RHODE ISLAND (RI)");
            this.cbState.Items.Add("SOUTH CAROLINA (SC)");
            this.cbState.Items.Add("SOUTH DAKOTA (SD)");
            this.cbState.Items.Add("TENNESSEE (TN)");
            this.cbState.Items.Add("TEXAS (TX)");
            this.cbState.Items.Add("UTAH (UT)");
            this.cbState.Items.Add("VERMONT (VT)");
            this.cbState.Items.Add("VIRGINIA (VA)");
            this.cbState.Items.Add("WASHINGTON (WA)");
            this.cbState.Items.Add("WEST VIRGINIA (WV)");
            this.cbState.Items.Add("WISCONSIN (WI)");
            this.cbState.Items.Add("WYOMING (WY)");
            this.cbState.Location = new System.Drawing.Point(61, 42);
            this.cbState.Name = "cbState";
            this.cbState.Size = new System.Drawing.Size(168, 22);
            this.cbState.TabIndex = 15;
            this.cbState.SelectedIndexChanged += new System.EventHandler(this.cbState_SelectedIndexChanged_1);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(11, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 22);
            this.label3.Text = "City:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(11, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 22);
            this.label2.Text = "State:";
            // 
            // tbCity
            // 
            this.tbCity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.tbCity.Location = new System.Drawing.Point(61, 67);
            this.tbCity.Name = "tbCity";
            this.tbCity.Size = new System.Drawing.Size(168, 22);
            this.tbCity.TabIndex = 18;
            this.tbCity.LostFocus += new System.EventHandler(this.tbCity_LostFocus);
            this.tbCity.GotFocus += new System.EventHandler(this.tbCity_GotFocus);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(225, 34);
            this.label1.Text = "Select the city and state that is the closest to your location.\r\n\r\n";
            // 
            // WorldWidePage
            // 
            this.WorldWidePage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.WorldWidePage.Controls.Add(this.lvWorldCities);
            this.WorldWidePage.Controls.Add(this.panel1);
            this.WorldWidePage.Controls.Add(this.tbACode);
            this.WorldWidePage.Controls.Add(this.label7);
            this.WorldWidePage.Controls.Add(this.tbACity);
            this.WorldWidePage.Controls.Add(this.tbAState);
            this.WorldWidePage.Controls.Add(this.label5);
            this.WorldWidePage.Controls.Add(this.label6);
            this.WorldWidePage.Controls.Add(this.cbACountry);
            this.WorldWidePage.Controls.Add(this.label4);
            this.WorldWidePage.Location = new System.Drawing.Point(0, 0);
            this.WorldWidePage.Name = "WorldWidePage";
            this.WorldWidePage.Size = new System.Drawing.Size(232, 242);
            this.WorldWidePage.Text = "World-Wide";
            // 
            // lvWorldCities
            // 
            this.lvWorldCities.Columns.Add(this.columnHeader6);
            this.lvWorldCities.Columns.Add(this.columnHeader7);
            this.lvWorldCities.Columns.Add(this.columnHeader8);
            this.lvWorldCities.Columns.Add(this.columnHeader9);
            this.lvWorldCities.ContextMenu = this.DELContextMenu;
            this.lvWorldCities.FullRowSelect = true;
            this.lvWorldCities.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvWorldCities.Location = new System.Drawing.Point(8, 147);
            this.lvWorldCities.Name = "lvWorldCities";
            this.lvWorldCities.Size = new System.Drawing.Size(226, 95);
            this.lvWorldCities.TabIndex = 34;
            this.lvWorldCities.View = System.Windows.Forms.View.Details;
            this.lvWorldCities.SelectedIndexChanged += new System.EventHandler(this.lvWorldCities_SelectedIndexChanged);
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Country";
            this.columnHeader6.Width = 110;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "City";
            this.columnHeader7.Width = 100;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "AccuWeather Code";
            this.columnHeader8.Width = 200;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "State";
            this.columnHeader9.Width = 50;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.InfoText;
            this.panel1.Location = new System.Drawing.Point(8, 34);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(224, 2);
            // 
            // tbACode
            // 
            this.tbACode.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.tbACode.Enabled = false;
            this.tbACode.Location = new System.Drawing.Point(7, 120);
            this.tbACode.Name = "tbACode";
            this.tbACode.Size = new System.Drawing.Size(226, 21);
            this.tbACode.TabIndex = 25;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(7, 104);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 22);
            this.label7.Text = "AccuWeather Code:";
            // 
            // tbACity
            // 
            this.tbACity.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.tbACity.Enabled = false;
            this.tbACity.Location = new System.Drawing.Point(69, 69);
            this.tbACity.Name = "tbACity";
            this.tbACity.Size = new System.Drawing.Size(151, 21);
            this.tbACity.TabIndex = 23;
            // 
            // tbAState
            // 
            this.tbAState.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.tbAState.Enabled = false;
            this.tbAState.Location = new System.Drawing.Point(69, 43);
            this.tbAState.Name = "tbAState";
            this.tbAState.Size = new System.Drawing.Size(151, 21);
            this.tbAState.TabIndex = 22;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(7, 68);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 22);
            this.label5.Text = "City:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(7, 42);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(44, 22);
            this.label6.Text = "State:";
            // 
            // cbACountry
            // 
            this.cbACountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbACountry.Location = new System.Drawing.Point(60, 7);
            this.cbACountry.Name = "cbACountry";
            this.cbACountry.Size = new System.Drawing.Size(173, 22);
            this.cbACountry.TabIndex = 1;
            this.cbACountry.SelectedIndexChanged += new System.EventHandler(this.cbACountry_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(7, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 20);
            this.label4.Text = "Country:";
            // 
            // CountryPage
            // 
            this.CountryPage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.CountryPage.Controls.Add(this.lbCountry);
            this.CountryPage.Controls.Add(this.tbNewCountry);
            this.CountryPage.Controls.Add(this.panel2);
            this.CountryPage.Controls.Add(this.label8);
            this.CountryPage.Location = new System.Drawing.Point(0, 0);
            this.CountryPage.Name = "CountryPage";
            this.CountryPage.Size = new System.Drawing.Size(232, 242);
            this.CountryPage.Text = "Countries";
            // 
            // lbCountry
            // 
            this.lbCountry.ContextMenu = this.DELContextMenu;
            this.lbCountry.Location = new System.Drawing.Point(7, 40);
            this.lbCountry.Name = "lbCountry";
            this.lbCountry.Size = new System.Drawing.Size(225, 198);
            this.lbCountry.TabIndex = 5;
            // 
            // tbNewCountry
            // 
            this.tbNewCountry.Location = new System.Drawing.Point(68, 4);
            this.tbNewCountry.Name = "tbNewCountry";
            this.tbNewCountry.Size = new System.Drawing.Size(158, 21);
            this.tbNewCountry.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.InfoText;
            this.panel2.Location = new System.Drawing.Point(8, 31);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(224, 2);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(7, 4);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(55, 20);
            this.label8.Text = "Country:";
            // 
            // AutoSetPage
            // 
            this.AutoSetPage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.AutoSetPage.Controls.Add(this.label11);
            this.AutoSetPage.Controls.Add(this.btnRestore);
            this.AutoSetPage.Controls.Add(this.label10);
            this.AutoSetPage.Controls.Add(this.label9);
            this.AutoSetPage.Controls.Add(this.btnSave);
            this.AutoSetPage.Location = new System.Drawing.Point(0, 0);
            this.AutoSetPage.Name = "AutoSetPage";
            this.AutoSetPage.Size = new System.Drawing.Size(232, 242);
            this.AutoSetPage.Text = "Auto-Config";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(11, 174);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(213, 35);
            this.label11.Text = "Click on RESTORE below to manually restore your cities.";
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(43, 212);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(149, 20);
            this.btnRestore.TabIndex = 3;
            this.btnRestore.Text = "Manual Restore";
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(16, 63);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(209, 63);
            this.label10.Text = "If HTC Weather Master is cooked in to your rom, this file may be auto-loaded on s" +
                "tartup to auto-customize your weather each time.";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(16, 10);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(209, 49);
            this.label9.Text = "HTC Weather Master supports saving your currently selected cities to your storage" +
                " card. ";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(43, 129);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(149, 38);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save to Storage Card";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // AboutPage
            // 
            this.AboutPage.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.AboutPage.Controls.Add(this.LoadingBar);
            this.AboutPage.Controls.Add(this.LoadingLabel);
            this.AboutPage.Controls.Add(this.pictureBox1);
            this.AboutPage.Controls.Add(this.HelpBox);
            this.AboutPage.Controls.Add(this.label13);
            this.AboutPage.Controls.Add(this.label12);
            this.AboutPage.Location = new System.Drawing.Point(0, 0);
            this.AboutPage.Name = "AboutPage";
            this.AboutPage.Size = new System.Drawing.Size(240, 245);
            this.AboutPage.Text = "About / Help";
            // 
            // LoadingBar
            // 
            this.LoadingBar.Location = new System.Drawing.Point(39, 201);
            this.LoadingBar.Name = "LoadingBar";
            this.LoadingBar.Size = new System.Drawing.Size(164, 20);
            // 
            // LoadingLabel
            // 
            this.LoadingLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.LoadingLabel.Location = new System.Drawing.Point(10, 178);
            this.LoadingLabel.Name = "LoadingLabel";
            this.LoadingLabel.Size = new System.Drawing.Size(221, 20);
            this.LoadingLabel.Text = "Initializing Database...";
            this.LoadingLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(149, 7);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(75, 75);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // HelpBox
            // 
            this.HelpBox.Location = new System.Drawing.Point(10, 88);
            this.HelpBox.Multiline = true;
            this.HelpBox.Name = "HelpBox";
            this.HelpBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.HelpBox.Size = new System.Drawing.Size(222, 154);
            this.HelpBox.TabIndex = 4;
            this.HelpBox.Text = resources.GetString("HelpBox.Text");
            this.HelpBox.Visible = false;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(11, 48);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(132, 16);
            this.label13.Text = "Version 1.3";
            this.label13.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label12.Location = new System.Drawing.Point(9, 30);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(134, 18);
            this.label12.Text = "HTC Weather Master";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // LoadTimer
            // 
            this.LoadTimer.Enabled = true;
            this.LoadTimer.Interval = 250;
            this.LoadTimer.Tick += new System.EventHandler(this.LoadTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "Weather Master";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.tabControl1.ResumeLayout(false);
            this.CurrnetPage.ResumeLayout(false);
            this.USPage.ResumeLayout(false);
            this.WorldWidePage.ResumeLayout(false);
            this.CountryPage.ResumeLayout(false);
            this.AutoSetPage.ResumeLayout(false);
            this.AboutPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        public MainForm()
        {
            InitializeComponent();
            // Starts on the About page so the loading label and progress bar are on screen while
            // LoadTimer_Tick fills the lists. LoadTimer_Tick then moves to the US page.
            this.tabControl1.SelectedIndex = PAGE_ABOUT;
        }

        /// <summary>
        /// Sets the shared cursor to the wait cursor or back to the default. Callers pair true and
        /// false themselves, including inside their catch blocks, because nothing restores the
        /// cursor automatically.
        /// </summary>
        private void Hourglass(bool bShow)
        {
            if (bShow) 
            {
                Cursor.Current = Cursors.WaitCursor;
            } 
            else 
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets the database file's attributes to Normal, which clears read-only and every other
        /// flag so SQLite can write to the file. Every method that changes the database calls this
        /// before connection.Open. On failure it shows the exception text and calls
        /// Application.Exit.
        /// </summary>
        private static void UnlockDB()
        {
            try
            {
                FileInfo info = new FileInfo(FilePath);
                info.Attributes = FileAttributes.Normal;
            }
            catch( Exception ex )
            {
                MessageBox.Show("An Error occured while trying to make the database files writeable: " + ex.ToString() );
                Application.Exit();
            }
        }
        /// <summary>
        /// Writes an attribute value of zero to the database file after a write path finishes its
        /// commands. Failure is handled the same way as in UnlockDB: a message, then
        /// Application.Exit.
        /// </summary>
        private static void LockDB()
        {
            try
            {
                FileInfo info = new FileInfo(FilePath);
                info.Attributes = 0;
            }
            catch( Exception ex )
            {
                MessageBox.Show("An Error occured while trying to reprotect the database: " + ex.ToString() );
                Application.Exit();
            }
        }

        /// <summary>
        /// Runs once when the form loads, before the timer's first tick opens the database. The
        /// cache file and the journal beside FilePath are removed if present. Each file is set to
        /// Normal first, because File.Delete throws for a read-only file. Any failure is swallowed,
        /// so the form still opens.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (File.Exists(CachePath))
                {
                    FileInfo info = new FileInfo(CachePath);
                    info.Attributes = FileAttributes.Normal;
                    File.Delete(CachePath);
                }
            }
            catch
            {
            }

            // With the journal removed, SQLite finds no rollback journal for FilePath when
            // InitDatabase later opens it.
            try
            {
                if (File.Exists(JournalPath))
                {
                    FileInfo info = new FileInfo(JournalPath);
                    info.Attributes = FileAttributes.Normal;
                    File.Delete(JournalPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads everything the tabs show, in a fixed order: the country names, then the US and
        /// world views with the progress bar, then the Current view, which needs database rows to
        /// resolve city names. If FilePath is missing, it only shows a message and leaves every
        /// list empty.
        /// </summary>
        public void InitDatabase()
        {
            if( !File.Exists( FilePath ) )
            {
                MessageBox.Show("The Database file ["+FilePath+"] was not found!");
                return;
            }
            Hourglass(true);
            
            SQLCityList = new DataSet();

            LoadCountryList();
            LoadDatabase();
            LoadCurrentList();

            Hourglass(false);
            // Index 33 is "NORTH CAROLINA (NC)" in the list built by InitializeComponent. Setting
            // it raises cbState_SelectedIndexChanged_1, which fills the city drop-down for that
            // state and scrolls lvUSCities to the state's first row.
            this.cbState.SelectedIndex = 33;
        }

        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Returns the cityName of the first row whose code matches under SQL LIKE. In SQLite, LIKE
        /// ignores ASCII case and treats % and _ in the code as wildcards. Returns "" when no row
        /// matches, or when the query fails after a message box has been shown. Callers treat "" as
        /// meaning no such city.
        /// </summary>
        private string GetCityForAccuWeatherCode(string AccuWeatherCode)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "SELECT cityName FROM cities WHERE accuweatherCode LIKE @code";
                        command.Parameters.AddWithValue("@code", AccuWeatherCode);
                        using( SQLiteDataReader reader = command.ExecuteReader() )
                        {
                            if (reader.HasRows) 
                            {
                                reader.Read();
                                return reader["cityName"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to access the DB: " + ex.ToString());
                return "";
            }
            return "";
        }

        /// <summary>
        /// Rebuilds lvCurrentCities from the registry list, keeping the list's order. A code
        /// becomes a name-and-code row only when GetCityForAccuWeatherCode finds it, so codes with
        /// no database row stay in the registry but are hidden from the view. Example: for "A,B"
        /// where only B is in the database, the view shows one row, for B. Each code opens its own
        /// connection and runs its own query.
        /// </summary>
        private void LoadCurrentList()
        {
            lvCurrentCities.Items.Clear();
            RegistryKey RKey = Registry.CurrentUser.OpenSubKey(@"Software\HTC\Manila");
            if(RKey != null)
            {
                string CurWOECode = RKey.GetValue("Weather.CityList").ToString();
                // An empty value is skipped outright instead of being split and looked up.
                if (CurWOECode != "")
                {
                    string[] codes = CurWOECode.Split(',');
                    foreach(string code in codes)
                    {
                        string CityName = GetCityForAccuWeatherCode(code);
                        if(CityName != "")
                        {
                            ListViewItem item = new ListViewItem(CityName);
                            lvCurrentCities.Items.Add(item);
                            // The code is stored in SubItems[1]; DeleteCurrent, the move methods
                            // and the delete paths all read it from there.
                            item.SubItems.Add(code);
                        }
                    }
                }            
            }    
        }

        /// <summary>
        /// Fills lvUSCities and lvWorldCities in one pass over the cities table. Every row goes
        /// into the world view as country, city, code, state. Rows whose country is "UNITED STATES"
        /// in any letter case also go into the US view as state, city, code. The two views use
        /// different column orders, and the add and delete methods index SubItems by those orders.
        /// BeginUpdate and EndUpdate suspend repainting during the fill.
        /// </summary>
        private void LoadDatabase()
        {
            lvWorldCities.Items.Clear();
            lvWorldCities.BeginUpdate();
            lvUSCities.Items.Clear();
            lvUSCities.BeginUpdate();

            // The bar's default range is 0 to 100, and percent is the row number divided by the
            // row count, times 100. With 250 rows, row 50 sets the bar to 20 and the last row sets
            // it to 100. The count comes from a separate query first; when the table is empty the
            // loop never runs, so the division is never reached.
            LoadingBar.Value = 0; 
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
            {
                connection.Open();

                long RecordCount = 0;
                using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) FROM cities", connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        RecordCount = (long)reader[0];
                    }
                }

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    // This sort order keeps each country's and state's rows together. The
                    // scroll-to-first-match handlers rely on that grouping, and so do the sorted
                    // inserts in AddUS and AddWorldWide.
                    command.CommandText = "SELECT * FROM Cities ORDER BY country, state, cityname";
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        int CurrentRecNum = 0;
                        while (reader.Read())
                        {
                            CurrentRecNum++;
                            double percent = ((Convert.ToDouble(CurrentRecNum) / Convert.ToDouble(RecordCount)) * 100);
                            LoadingBar.Value = (int)percent;
                            LoadingBar.Update();

                            if (reader["country"].ToString().ToUpper() == "UNITED STATES")
                            {
                                string[] usItem = { reader["state"].ToString(),
                                                      reader["cityName"].ToString(),
                                                      reader["accuweatherCode"].ToString() };
                                ListViewItem UsListItem = new ListViewItem(usItem);
                                lvUSCities.Items.Add(UsListItem);
                            }
                            string[] words = { reader["country"].ToString(),
                                                   reader["cityname"].ToString(),
                                                   reader["accuweatherCode"].ToString(),
                                                   reader["state"].ToString() };
                            ListViewItem item = new ListViewItem(words);
                            lvWorldCities.Items.Add(item);
                        }
                    }
                }
            }
            lvUSCities.EndUpdate();
            lvWorldCities.EndUpdate();
        }

        /// <summary>
        /// Fills both the World-Wide country drop-down and the Countries list box from the
        /// countries table, in name order. Both are cleared first, so AddCountry can call this
        /// again. Any failure, including a missing countries table, is treated as an unsupported
        /// database: the method shows a message and calls Application.Exit.
        /// </summary>
        private void LoadCountryList()
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "select country from countries order by country";
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            this.cbACountry.Items.Clear();
                            this.lbCountry.Items.Clear();
                            while (reader.Read())
                            {
                                String country = reader[0].ToString();
                                this.cbACountry.Items.Add(country);
                                this.lbCountry.Items.Add(country);
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("This version of HTC WeatherMaster is for older version of TouchFlo 3D.  This version is not supported!");
                Application.Exit();
            }
        }

        private void tbCity_GotFocus(object sender, EventArgs e)
        {
            Sip.Show();    
        }

        private void tbCity_LostFocus(object sender, EventArgs e)
        {
            Sip.Hide();
        }

        /// <summary>
        /// Refills the city drop-down with every US row of the chosen state and scrolls lvUSCities
        /// to the first of those rows. The state code is the two characters before the closing
        /// parenthesis: "NEW YORK (NY)" has length 13, so Substring(10, 2) gives "NY". DeleteUS
        /// calls this with null arguments only to refresh the drop-down; the handler uses neither
        /// argument.
        /// </summary>
        private void cbState_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            this.tbCity.Items.Clear();
            // With no state selected, the city drop-down is left empty.
            if( this.cbState.SelectedIndex < 0 )
            {
                return;
            }
            string TargetState = this.cbState.Text.Substring(this.cbState.Text.Length-3,2).ToUpper();
            ListViewItem startitem = null;
            foreach( ListViewItem item in lvUSCities.Items )
            {
                if(item.SubItems[0].Text.ToUpper() == TargetState)
                {
                    this.tbCity.Items.Add(item.SubItems[1].Text);
                    if(startitem == null)
                    {
                        startitem = item;
                    }
                }
            }
            if(startitem != null)
            {
                lvUSCities.EnsureVisible(startitem.Index);
            }
        }

        /// <summary>
        /// Copies the selected US row into the entry fields. It selects the matching state in
        /// cbState, which also refills the city drop-down, then sets the city text and the zip
        /// field. A code containing "NAM|" is the form built from state and city, so the zip field
        /// is cleared and that code is built again from the fields; any other code is shown as the
        /// zip, so it is reused as is.
        /// </summary>
        private void lvUSCities_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(lvUSCities.SelectedIndices.Count > 0)
            {
                ListViewItem selitem = lvUSCities.Items[lvUSCities.SelectedIndices[0]];
                if(selitem != null)
                {
                    for(int i=0;i<cbState.Items.Count;i++)
                    {
                        string itemcomp = cbState.Items[i].ToString();
                        // The two-letter code from the item text is compared with the row's state
                        // column exactly, including letter case.
                        if(itemcomp.Substring(itemcomp.Length-3,2) == selitem.SubItems[0].Text)
                        {
                            cbState.SelectedIndex = i;
                            break;
                        }
                    }
                    this.tbCity.Text = selitem.SubItems[1].Text;
                    if(selitem.SubItems[2].Text.Contains("NAM|"))
                    {
                        this.tbZipCode.Text = "";
                    }
                    else
                    {
                        this.tbZipCode.Text = selitem.SubItems[2].Text;
                    }
                }
            }
        }

        /// <summary>
        /// Choosing a country enables the state, city and code fields and clears them so a new city
        /// can be typed. It then scrolls lvWorldCities to the first row of that country. This also
        /// runs when lvWorldCities_SelectedIndexChanged moves to a different country; that handler
        /// fills the fields only after this one has cleared them.
        /// </summary>
        private void cbACountry_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            tbACity.Enabled = true;
            tbACity.BackColor = SystemColors.Window;

            tbAState.Enabled = true;
            tbAState.BackColor = SystemColors.Window;

            tbACode.Enabled = true;
            tbACode.BackColor = SystemColors.Window;

            tbACity.Text = "";
            tbAState.Text = "";
            tbACode.Text = "";

            foreach( ListViewItem item in lvWorldCities.Items )
            {
                if(item.SubItems[0].Text == cbACountry.Text)
                {
                    lvWorldCities.EnsureVisible(item.Index);
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the selected world row into the form, reading SubItems in LoadDatabase's world
        /// order: 0 country, 1 city, 2 code, 3 state.
        /// </summary>
        private void lvWorldCities_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(lvWorldCities.SelectedIndices.Count > 0)
            {
                ListViewItem selitem = lvWorldCities.Items[lvWorldCities.SelectedIndices[0]];
                if(selitem != null)
                {
                    for(int i=0;i<cbACountry.Items.Count;i++)
                    {
                        string itemcomp = cbACountry.Items[i].ToString();
                        if(itemcomp == selitem.SubItems[0].Text)
                        {
                            cbACountry.SelectedIndex = i;
                            break;
                        }
                    }
                    this.tbAState.Text = selitem.SubItems[3].Text;
                    this.tbACity.Text = selitem.SubItems[1].Text;
                    this.tbACode.Text = selitem.SubItems[2].Text;
                }
            }
        }

        /// <summary>
        /// The context menus of lvUSCities, lvWorldCities and lbCountry all share this handler, and
        /// the selected tab decides which delete runs. The Auto-Config and About tabs have no case
        /// here.
        /// </summary>
        private void DELButton_Click(object sender, System.EventArgs e)
        {
            switch( this.tabControl1.SelectedIndex )
            {
                case PAGE_CURRENT:
                    DeleteCurrent();
                    break;
                case PAGE_US:
                    DeleteUS();
                    break;
                case PAGE_WORLDWIDE:
                    DeleteWorldWide();
                    break;
                case PAGE_COUNTRY:
                    DeleteCountry();
                    break;
            }
        }

        /// <summary>
        /// Removes the selected city's code from Weather.CityList, then rebuilds the view from the
        /// registry. The code is matched between commas, so a code that is part of another stays and
        /// no separator is left over: removing B from "A,B,C" gives "A,C", and C from "A,C" gives "A".
        /// </summary>
        private void DeleteCurrent()
        {
            // Only the first selected row is removed. DeleteUS and DeleteWorldWide set Selected on
            // a matching row before calling this. CreateSubKey opens the key for writing and
            // creates it if it is absent.
            if(this.lvCurrentCities.SelectedIndices.Count > 0)
            {
                int SelIndex = this.lvCurrentCities.SelectedIndices[0];
                string CurWOECode = this.lvCurrentCities.Items[SelIndex].SubItems[1].Text;
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
                if(RKey != null)
                {
                    string CurCityList = "," + RKey.GetValue("Weather.CityList").ToString() + ",";
                    if(CurCityList.Contains("," + CurWOECode + ","))
                    {
                        CurCityList = CurCityList.Replace("," + CurWOECode + ",", ",").Trim(',');
                        RKey.SetValue("Weather.CityList",CurCityList);
                        // The view is reloaded only when the code was found; otherwise the view
                        // and the registry are left unchanged.
                        LoadCurrentList();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every selected US city after a Yes/No prompt. For each row, database rows with
        /// that code are removed under LIKE, followed by the US row, the first world row with the
        /// same code, and the Current entry with that code, which also rewrites the registry list.
        /// cityname holds the last city tried, so an error message can name it.
        /// </summary>
        private void DeleteUS()
        {
            if(this.lvUSCities.SelectedIndices.Count == 0)
            {
                return;
            }
            // Button2 is No, so the default answer keeps the data.
            if(MessageBox.Show("Deleting an entry from the database cannot be undone.  In the case of a country, all cities associated with that country will be deleted.  Are you sure you wish to continue",
                               "IMPORTANT",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            Hourglass(true);
            string cityname = "";
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    // The file attributes are cleared before Open, so the connection opens on a
                    // writable file.
                    UnlockDB();
                    connection.Open();
                    // Each deleted row leaves the selection, so the first selected row is the next one.
                    while( lvUSCities.SelectedIndices.Count > 0 )
                    {
                        ListViewItem selitem = lvUSCities.Items[ lvUSCities.SelectedIndices[0]];
                        string code = selitem.SubItems[2].Text;
                        cityname = selitem.SubItems[1].Text;
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = "DELETE FROM cities WHERE accuweatherCode like @code;";
                            command.Parameters.AddWithValue("@code", code);
                            command.ExecuteNonQuery();
                        }
                        lvUSCities.Items.Remove(selitem);
                        // Only the first world row carrying the code is removed.
                        foreach(ListViewItem witem in lvWorldCities.Items)
                        {
                            if(witem.SubItems[2].Text == code)
                            {
                                lvWorldCities.Items.Remove(witem);
                                break;
                            }
                        }
                        // Selecting the matching Current row and calling DeleteCurrent drops the
                        // code from the registry list and reloads the Current view.
                        foreach( ListViewItem citem in lvCurrentCities.Items )
                        {
                            if(citem.SubItems[1].Text == code)
                            {
                                citem.Selected = true;
                                DeleteCurrent();
                                break;
                            }
                        }
                    }
                }
                Hourglass(false);
            }
            catch( Exception ex )
            {
                Hourglass(false);
                MessageBox.Show("An error ("+ex.ToString()+") occured trying to delete the city "+ cityname +" from the database .");
            }
            // Runs after both success and failure: the typed city is cleared and the drop-down is
            // refilled so it no longer lists deleted cities.
            this.tbCity.Text = "";
            this.cbState_SelectedIndexChanged_1(null,null);
        }

        /// <summary>
        /// Follows the same steps as DeleteUS, but for the world view and without updating the US
        /// view. It also empties and disables the entry fields and clears the country choice. A row
        /// whose country is exactly "United States" stops the loop with a message; any selected
        /// rows before it have already been deleted by then.
        /// </summary>
        private void DeleteWorldWide()
        {
            if(this.lvWorldCities.SelectedIndices.Count == 0)
            {
                return;
            }
            if(MessageBox.Show("Deleting an entry from the database cannot be undone.  In the case of a country, all cities associated with that country will be deleted.  Are you sure you wish to continue",
                               "IMPORTANT",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            Hourglass(true);
            string cityname = "";
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    UnlockDB();
                    connection.Open();
                    // Each deleted row leaves the selection, so the first selected row is the next one.
                    while( lvWorldCities.SelectedIndices.Count > 0 )
                    {
                        ListViewItem selitem = lvWorldCities.Items[ lvWorldCities.SelectedIndices[0]];
                        if(selitem.SubItems[0].Text == "United States")
                        {
                            MessageBox.Show("Please use the US Cities tab to delete US Cities");
                            break;
                        }

                        string code = selitem.SubItems[2].Text;
                        cityname = selitem.SubItems[1].Text;
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = "DELETE FROM cities WHERE accuweatherCode like @code;";
                            command.Parameters.AddWithValue("@code", code);
                            command.ExecuteNonQuery();
                        }
                        lvWorldCities.Items.Remove(selitem);
                        tbACity.Text = "";
                        tbACity.Enabled = false;
                        tbACity.BackColor = SystemColors.ScrollBar;                        
                        tbACode.Text = "";
                        tbACode.Enabled = false;
                        tbACode.BackColor = SystemColors.ScrollBar;
                        tbAState.Text = "";
                        tbAState.Enabled = false;
                        tbAState.BackColor = SystemColors.ScrollBar;
                        cbACountry.Text = "";
                        cbACountry.SelectedIndex = -1;
                        foreach( ListViewItem citem in lvCurrentCities.Items )
                        {
                            if(citem.SubItems[1].Text == code)
                            {
                                citem.Selected = true;
                                DeleteCurrent();
                                break;
                            }
                        }
                    }
                }
                Hourglass(false);
            }
            catch( Exception ex )
            {
                Hourglass(false);
                MessageBox.Show("An error ("+ex.ToString()+") occured trying to delete the city "+ cityname +" from the database .");
            }
        }

        /// <summary>
        /// Removes a whole country after the prompt: its cities first, then its countries row.
        /// "UNITED STATES" is refused in any letter case. The delete matches country names with =,
        /// which is case-sensitive, unlike the LIKE checks elsewhere.
        /// </summary>
        private void DeleteCountry()
        {
            if(MessageBox.Show("Deleting an entry from the database cannot be undone.  In the case of a country, all cities associated with that country will be deleted.  Are you sure you wish to continue",
                               "IMPORTANT",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            int selindex = this.lbCountry.SelectedIndex;
            if(selindex < 0)
            {
                return;
            }
            string country = lbCountry.Items[selindex].ToString();
            if(country.ToUpper() == "UNITED STATES")
            {
                MessageBox.Show("Don't think so dude!");
                return;
            }
            Hourglass(true);
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    UnlockDB();
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "DELETE FROM cities WHERE country = @country;";
                        command.Parameters.AddWithValue("@country", country);
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "DELETE FROM Countries WHERE country = @country;";
                        command.Parameters.AddWithValue("@country", country);
                        command.ExecuteNonQuery();
                    }
                    LockDB();
                }
                // The view is cleaned to match the delete, and the Current list is reloaded
                // because its codes may now have no matching city. A copy of the items is walked,
                // since under Mono removing from the list itself skips the next row.
                foreach( ListViewItem witem in new System.Collections.ArrayList(lvWorldCities.Items) )
                {
                    if(witem.SubItems[0].Text == country)
                    {
                        lvWorldCities.Items.Remove(witem);
                    }
                }
                // RemoveAt uses the index read before the delete; both country lists are updated
                // in place rather than reloaded.
                this.lbCountry.Items.RemoveAt(selindex);
                this.cbACountry.Items.Remove(country);
                this.tbNewCountry.Text = "";
                LoadCurrentList();
            }
            catch( Exception ex )
            {
                MessageBox.Show("An error ("+ex.ToString()+") occured trying to delete the country "+ country +" from the database .");
            }
            Hourglass(false);
        }

        /// <summary>
        /// On the Current tab this item reads UP (see tabControl1_SelectedIndexChanged) and moves
        /// the selected city up. On the next three tabs it adds to the database only and does not
        /// touch the registry list.
        /// </summary>
        private void AddButton_Click(object sender, System.EventArgs e)
        {
            switch( this.tabControl1.SelectedIndex )
            {
                case PAGE_CURRENT:
                    MoveCurrentUP();
                    break;
                case PAGE_US:
                    AddUS();
                    break;
                case PAGE_WORLDWIDE:
                    AddWorldWide();
                    break;
                case PAGE_COUNTRY:
                    AddCountry();
                    break;
            }
        }

        /// <summary>
        /// Appends one code to the comma-separated Weather.CityList value. The order of that list
        /// is the order the cities are shown. The code is added only when the list does not already
        /// hold it between commas, so repeated SET clicks do not add it twice, and a code that is
        /// part of another is still added. Given an empty list and "X", the result is "X". Given
        /// "A,B" and "X", the result is "A,B,X".
        /// </summary>
        private static void SetCurrent( string AccuWeatherCode)
        {
            // CreateSubKey opens the key for writing and creates it if it is absent.
            RegistryKey RKey = Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
            if(RKey != null)
            {
                string CurWOECode = RKey.GetValue("Weather.CityList").ToString();
                if(!("," + CurWOECode + ",").Contains("," + AccuWeatherCode + ","))
                {
                    if (CurWOECode != "")
                    {
                        CurWOECode = CurWOECode + "," + AccuWeatherCode;
                    }
                    else
                    {
                        CurWOECode = AccuWeatherCode;
                    }
                    RKey.SetValue("Weather.CityList", CurWOECode);
                }
                // The server override value is written on every call, whether or not the list
                // changed.
                RKey.SetValue("Weather.ServerURLOverride", "http://weather.example/htcweather/forecastdata.php?ac=ACCESS_CODE&locCode=%25ls&version= 1&device=innovation");
            }            
        }
        /// <summary>
        /// Adds the typed US city unless a row with the same code already exists under LIKE; in
        /// that case it returns quietly, so SET can still put the existing code into the list. The
        /// code is the zip field if that is filled; otherwise it is built from the state and the
        /// upper-cased city, so Raleigh with NORTH CAROLINA (NC) gives "NAM|US|NC|RALEIGH". The new
        /// row goes into lvUSCities before the first row of its state whose city sorts after it, or
        /// at the end of the list when no such row exists.
        /// </summary>
        private void AddUS()
        {
            string CityName = this.tbCity.Text;
            // Uses the same two-character extraction as cbState_SelectedIndexChanged_1.
            string State = this.cbState.Text.Substring(this.cbState.Text.Length - 3, 2).ToUpper();
            string Country = "United States";
            string LocationCode = this.tbZipCode.Text == "" ? "NAM|US|" + State + "|" + CityName.ToUpper() : this.tbZipCode.Text;

            if (CityName == "")
            {
                MessageBox.Show("Invalid City Name!");
                this.tbCity.Focus();
                return;
            }
            if (State == "")
            {
                MessageBox.Show("Invalid State!");
                this.cbState.Focus();
                return;
            }
            try
            {
                Hourglass(true);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    UnlockDB();
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "SELECT * FROM cities WHERE accuweatherCode LIKE @code;";
                        command.Parameters.AddWithValue("@code", LocationCode);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                Hourglass(false);
                                return;
                            }
                        }
                    }
                    // Region is stored empty and both coordinates as 0.0. Every value goes through
                    // a parameter, so quotes in names are stored as plain text.
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "INSERT INTO cities (cityName, region, state, country, latitude, longitude, accuweatherCode) Values (" +
                                        "@city,'',"
                                        + "@state, "
                                        + "@country, 0.0, 0.0," +
                                        "@code);";
                        command.Parameters.AddWithValue("@city", CityName);
                        command.Parameters.AddWithValue("@state", State);
                        command.Parameters.AddWithValue("@country", Country);
                        command.Parameters.AddWithValue("@code", LocationCode);
                        command.ExecuteNonQuery();
                        // Column order state, city, code matches LoadDatabase's US view.
                        String[] words = { State, CityName, LocationCode };
                        ListViewItem nitem = new ListViewItem(words);
                        // Example: the NC rows are Cary then Durham, and Charlotte is added. Cary
                        // does not sort after Charlotte but Durham does, so the new row takes
                        // Durham's index and Durham moves down. CompareTo follows the current
                        // culture's rules.
                        int InsIndex = -1;
                        foreach (ListViewItem lvi in this.lvUSCities.Items)
                        {
                            if (lvi.SubItems[0].Text == State)
                            {
                                if (lvi.SubItems[1].Text.CompareTo(CityName) > 0)
                                {
                                    InsIndex = lvi.Index;
                                    break;
                                }
                            }
                        }
                        if (InsIndex >= 0)
                        {
                            lvUSCities.Items.Insert(InsIndex, nitem);
                        }
                        else
                        {
                            lvUSCities.Items.Add(nitem);
                        }
                        // US rows also stand in lvWorldCities, so the city is appended there too.
                        lvWorldCities.Items.Add(new ListViewItem(new String[] { Country, CityName, LocationCode, State }));
                    }
                    LockDB();
                }
                Hourglass(false);
            }
            catch (Exception ex)
            {
                Hourglass(false);
                MessageBox.Show("An error (" + ex.ToString() + ") occured trying to update the weather database.");
            }
        }

        /// <summary>
        /// Adds the city typed on the World-Wide tab. The fields are enabled only after a country
        /// is chosen, so a disabled city field means there is nothing to add. As in AddUS, an
        /// existing code ends the method quietly. The new row is kept in order within its country,
        /// and for United States within its state, before the first city that sorts after it;
        /// otherwise it goes at the end. A United States city is also added to lvUSCities.
        /// </summary>
        private void AddWorldWide()
        {
            if(!this.tbACity.Enabled)
            {
                return;
            }
            string CityName = this.tbACity.Text;
            string State = this.tbAState.Text;
            string Country = this.cbACountry.Text;
            string LocationCode = this.tbACode.Text;

            if( CityName == "")
            {
                MessageBox.Show("Invalid City Name!");
                this.tbACity.Focus();
                return;
            }
            if( Country == "" )
            {
                MessageBox.Show("Invalid Country!");
                this.cbACountry.Focus();
                return;
            }
            if( this.tbACode.Text == "")
            {
                MessageBox.Show("Invalid Accuweather Code!");
                this.tbACode.Focus();
                return;
            }
            try
            {
                Hourglass(true);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    UnlockDB();
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "SELECT * FROM cities WHERE accuweatherCode LIKE @code;";
                        command.Parameters.AddWithValue("@code", LocationCode);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows) 
                            {
                                Hourglass(false);
                                return;
                            }
                        }
                    }
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "INSERT INTO cities (cityName, region, state, country, latitude, longitude, accuweatherCode) Values (" +
                                                "@city,'',"
                                                + "@state, "
                                                + "@country, 0.0, 0.0," +
                                                "@code);";
                        command.Parameters.AddWithValue("@city", CityName);
                        command.Parameters.AddWithValue("@state", State);
                        command.Parameters.AddWithValue("@country", Country);
                        command.Parameters.AddWithValue("@code", LocationCode);
                        command.ExecuteNonQuery();
                        // Same column order as LoadDatabase's world rows.
                        String[] words = { Country, CityName, LocationCode, State };
                        ListViewItem nitem = new ListViewItem(words);
                        int InsIndex = -1;
                        foreach (ListViewItem lvi in this.lvWorldCities.Items)
                        {
                            if (lvi.SubItems[0].Text == Country)
                            {
                                // US rows from other states are skipped, because LoadDatabase
                                // sorts US rows by state before city.
                                if (Country == "United States" && lvi.SubItems[3].Text != State)
                                {
                                    continue;
                                }
                                if (lvi.SubItems[1].Text.CompareTo(CityName) > 0)
                                {
                                    InsIndex = lvi.Index;
                                    break;
                                }
                            }
                        }
                        if (InsIndex >= 0)
                        {
                            lvWorldCities.Items.Insert(InsIndex, nitem);
                        }
                        else
                        {
                            lvWorldCities.Items.Add(nitem);
                        }
                        if (Country == "United States")
                        {
                            String[] usItem = { State, CityName, LocationCode };
                            ListViewItem UsListItem = new ListViewItem(usItem);
                            int InsnIndex = -1;
                            foreach (ListViewItem lvi in this.lvUSCities.Items)
                            {
                                if (lvi.SubItems[0].Text == State)
                                {
                                    if (lvi.SubItems[1].Text.CompareTo(CityName) > 0)
                                    {
                                        InsnIndex = lvi.Index;
                                        break;
                                    }
                                }
                            }
                            if (InsnIndex >= 0)
                            {
                                lvUSCities.Items.Insert(InsnIndex, UsListItem);
                            }
                            else
                            {
                                lvUSCities.Items.Add(UsListItem);
                            }
                        }
                    }
                    LockDB();
                }
                Hourglass(false);
            }
            catch (Exception ex)
            {
                Hourglass(false);
                MessageBox.Show("An error (" + ex.ToString() + ") occured trying to update the weather database.");
            }
        }

        /// <summary>
        /// Adds a country after a LIKE check, which in SQLite ignores ASCII case, so "france" is
        /// refused when "France" exists. On success, LoadCountryList rebuilds both country lists
        /// from the table, which keeps them sorted.
        /// </summary>
        private void AddCountry()
        {
            string Country = this.tbNewCountry.Text;
            if( Country == "" )
            {
                MessageBox.Show("Invalid Country!");
                this.tbNewCountry.Focus();
                return;
            }
            Hourglass(true);
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    UnlockDB();
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "SELECT * FROM Countries WHERE Country like @country;";
                        command.Parameters.AddWithValue("@country", Country);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows) 
                            {
                                MessageBox.Show("The Country you are trying to add already exists in the database.");
                                Hourglass(false);
                                return;
                            }
                        }
                    }
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        command.CommandText = "INSERT INTO Countries (Country) VALUES (@country);";
                        command.Parameters.AddWithValue("@country", Country);
                        command.ExecuteNonQuery();
                        // Called while this connection is still open; LoadCountryList opens its
                        // own connection.
                        LoadCountryList();
                    }
                    LockDB();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error (" + ex.ToString() + ") occured trying to update the weather database.");
            }
            Hourglass(false);
        }

        /// <summary>
        /// On the Current tab this item is DOWN. On the US and World-Wide tabs it checks the
        /// fields, adds the city to the database if its code is new, appends the code to the
        /// registry list, and reloads the Current view. The code handed to SetCurrent is computed
        /// the same way AddUS computes it, so the two agree.
        /// </summary>
        private void SetButton_Click(object sender, System.EventArgs e)
        {
            switch( this.tabControl1.SelectedIndex )
            {
                case PAGE_CURRENT:
                    MoveCurrentDown();
                    break;
                case PAGE_US:
                    {
                        string CityName = this.tbCity.Text;
                        string State = this.cbState.Text.Substring(this.cbState.Text.Length - 3, 2);
                        string LocationCode = this.tbZipCode.Text == "" ? "NAM|US|" + State + "|" + CityName.ToUpper() : this.tbZipCode.Text;

                        if (CityName == "")
                        {
                            MessageBox.Show("Invalid City Name!");
                            this.tbCity.Focus();
                            return;
                        }
                        if (State == "")
                        {
                            MessageBox.Show("Invalid State!");
                            this.cbState.Focus();
                            return;
                        }
                        // AddUS returns early without an error when the code already exists, so
                        // SetCurrent still runs and an existing city can be set.
                        AddUS();
                        SetCurrent(LocationCode);
                        LoadCurrentList();
                    }
                    break;
                case PAGE_WORLDWIDE:
                    {
                        string CityCode = this.tbACode.Text;
                        string CityName = this.tbACity.Text;
                        string State = this.tbAState.Text;
                        
                        string CityCountry = this.cbACountry.Text;

                        if (CityName == "")
                        {
                            MessageBox.Show("Invalid City Name!");
                            this.tbACity.Focus();
                            return;
                        }
                        if (CityCountry == "")
                        {
                            MessageBox.Show("Invalid Country!");
                            this.cbACountry.Focus();
                            return;
                        }
                        if (CityCode == "")
                        {
                            MessageBox.Show("Invalid Accuweather Code!");
                            this.tbACode.Focus();
                            return;
                        }
                        AddWorldWide();
                        SetCurrent(CityCode);
                        LoadCurrentList();
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the cities in the registry list to AutoConfigPath through DBSerialization. Codes
        /// are looked up one at a time with exact = matching, so the entries keep the list's order
        /// and codes with no database row are left out. After writing, the file's attributes are
        /// replaced with Hidden alone.
        /// </summary>
        private void SaveCitiesToStorageCard()
        {
            Hourglass(true);
            DBSerialization XDB = new DBSerialization();
            RegistryKey RKey = Registry.CurrentUser.OpenSubKey(@"Software\HTC\Manila");
            if(RKey != null)
            {
                string CurWOECode = RKey.GetValue("Weather.CityList").ToString();
                if (CurWOECode != "")
                {
                    string[] codes = CurWOECode.Split(',');
                    try
                    {
                        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath))
                        {
                            connection.Open();
                            foreach (string woeid in codes)
                            {
                                using (SQLiteCommand command = new SQLiteCommand(connection))
                                {
                                    command.CommandText = "SELECT cityName, state, country, accuweatherCode FROM cities WHERE accuweatherCode = @code;";
                                    command.Parameters.AddWithValue("@code", woeid);
                                    using (SQLiteDataReader reader = command.ExecuteReader())
                                    {
                                        while (reader.Read())
                                        {
                                            CityDBEntry db = new CityDBEntry();
                                            db.cityName = reader["cityName"].ToString();
                                            db.state = reader["state"].ToString();
                                            db.country = reader["country"].ToString();
                                            db.accuweatherCode = reader["accuweatherCode"].ToString();
                                            XDB.Cities.Add(db);
                                        }
                                    }
                                }
                            }
                        }
                        XDB.SaveToFile(AutoConfigPath);
                        FileInfo infof = new FileInfo(AutoConfigPath);
                        infof.Attributes = FileAttributes.Hidden;
                    }
                    catch (Exception ex)
                    {
                        Hourglass(false);
                        MessageBox.Show("An error (" + ex.ToString() + ") occured trying to update the weather database.");
                    }
                }
                else
                {
                    Hourglass(false);
                    MessageBox.Show("You need to select at least one city before creating the save file.");
                }
            }
            else
            {
                Hourglass(false);
                MessageBox.Show("Could not find the registry key required for TF3D.");
            }
            // Runs on every path, including success.
            Hourglass(false);
        }

        /// <summary>
        /// Static so it can run without the form. It returns true when there is no file to load,
        /// and false only when a database error occurs. Cities already present are not inserted
        /// again, but their codes are still added to the shown list where it lacks them.
        /// </summary>
        public static bool DoRestore()
        {
            string codes = "";
            DBSerialization XDB = new DBSerialization();
            if( XDB.LoadFromFile(AutoConfigPath))
            {
                try
                {
                    using( SQLiteConnection connection = new SQLiteConnection("Data Source=" + FilePath) )
                    {
                        UnlockDB();
                        connection.Open();
                        // Each entry is inserted only when no row has exactly its code. Its code
                        // is added to codes either way, in file order.
                        foreach( CityDBEntry entry in XDB.Cities )
                        {
                            using( SQLiteCommand command = new SQLiteCommand(connection))
                            {
                                command.CommandText = "SELECT * FROM cities WHERE accuweatherCode = @code;";
                                command.Parameters.AddWithValue("@code", entry.accuweatherCode);
                                using (SQLiteDataReader reader = command.ExecuteReader())
                                {
                                    if( !reader.HasRows )
                                    {
                                        using( SQLiteCommand innercommand = new SQLiteCommand(connection))
                                        {
                                            innercommand.CommandText = "INSERT INTO cities (cityName,region,state,country,latitude,longitude,accuweatherCode) ";
                                            innercommand.CommandText += "VALUES (";
                                            innercommand.CommandText += "@city,'',";
                                            innercommand.CommandText += "@state,";
                                            innercommand.CommandText += "@country,0.0,0.0,";
                                            innercommand.CommandText += "@code);";
                                            innercommand.Parameters.AddWithValue("@city", entry.cityName);
                                            innercommand.Parameters.AddWithValue("@state", entry.state);
                                            innercommand.Parameters.AddWithValue("@country", entry.country);
                                            innercommand.Parameters.AddWithValue("@code", entry.accuweatherCode);
                                            innercommand.ExecuteNonQuery();
                                        }
                                    }
                                }
                                codes += (codes == "" ? entry.accuweatherCode : "," + entry.accuweatherCode);                               
                            }
                        }
                        LockDB();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error ("+ex.ToString()+") occured trying to populate the weather database.");
                    return false;
                }
                // Each code is set on its own, so codes already in the list are not added again.
                foreach( string code in codes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) )
                {
                    SetCurrent(code);
                }
            }
            return true;
        }
        /// <summary>
        /// Wraps DoRestore for the Restore button and runs it under the wait cursor. On success it
        /// reloads both city views and the Current view, so newly inserted rows and codes appear.
        /// </summary>
        public bool RestoreCitiesFromStorageCard()
        {
            bool retval = false;
            Hourglass(true);
            retval = DoRestore();
            if (retval)
            {
                LoadDatabase();
                LoadCurrentList();
            }
            Hourglass(false);
            return retval;
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            SaveCitiesToStorageCard();
        }

        private void btnRestore_Click(object sender, System.EventArgs e)
        {
            RestoreCitiesFromStorageCard();
        }

        /// <summary>
        /// Relabels the two menu items to match what AddButton_Click and SetButton_Click do on the
        /// Current tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(this.tabControl1.SelectedIndex == PAGE_CURRENT)
            {
                this.AddButton.Text = "UP";
                this.SetButton.Text = "DOWN";
            }
            else
            {
                this.AddButton.Text = "ADD";
                this.SetButton.Text = "SET";
            }
        }

        /// <summary>
        /// Returns the index of the first selected Current row, or -1 when no row is selected.
        /// </summary>
        private int  FindSelectedCurrent()
        {
            if( lvCurrentCities.SelectedIndices.Count > 0)
            {
                return lvCurrentCities.SelectedIndices[0];
            }
            return -1;
        }

        /// <summary>
        /// Moves the selected Current row up one place, then writes the view's order back to
        /// Weather.CityList. Registry codes with no database row are not in the view, so they are
        /// appended after the shown codes. Example: with registry "A,B,Z" where Z is unknown and B
        /// selected, the view becomes B, A and the value becomes "B,A,Z". Nothing happens for the
        /// first row or when no row is selected.
        /// </summary>
        private void MoveCurrentUP()
        {
            int SelIndex = FindSelectedCurrent();
            if(SelIndex > 0)
            {
                ListViewItem theItem=lvCurrentCities.Items[SelIndex];
                lvCurrentCities.Items.Remove(theItem);
                lvCurrentCities.Items.Insert(SelIndex-1,theItem);
                theItem.Selected = true;
                string WOECode = "";
                foreach( ListViewItem item in this.lvCurrentCities.Items)
                {
                    WOECode += WOECode == "" ? item.SubItems[1].Text : "," + item.SubItems[1].Text;
                }
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
                if(RKey != null)
                {
                    // Codes with no city are not in the view, so they are kept after the shown ones.
                    foreach( string code in RKey.GetValue("Weather.CityList").ToString().Split(','))
                    {
                        if( code != "" && GetCityForAccuWeatherCode(code) == "" )
                        {
                            WOECode += "," + code;
                        }
                    }
                    RKey.SetValue("Weather.CityList", WOECode);
                    LoadCurrentList();
                }
                RKey.SetValue("Weather.ServerURLOverride", "http://weather.example/htcweather/forecastdata.php?ac=ACCESS_CODE&locCode=%25ls&version= 1&device=innovation");
            }
        }

        /// <summary>
        /// Works like MoveCurrentUP but one place down; the last row and an empty selection are
        /// ignored. With view A, B, C and A selected, the value written is "B,A,C", followed by any
        /// codes with no database row.
        /// </summary>
        private void MoveCurrentDown()
        {
            int SelIndex = FindSelectedCurrent();
            if(SelIndex >= 0 && SelIndex < lvCurrentCities.Items.Count - 1)
            {
                ListViewItem theItem=lvCurrentCities.Items[SelIndex];
                lvCurrentCities.Items.Remove(theItem);
                lvCurrentCities.Items.Insert(SelIndex + 1,theItem);
                theItem.Selected = true;
                string WOECode = "";
                foreach( ListViewItem item in this.lvCurrentCities.Items)
                {
                    WOECode += WOECode == "" ? item.SubItems[1].Text : "," + item.SubItems[1].Text;
                }
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
                if(RKey != null)
                {
                    // Codes with no city are not in the view, so they are kept after the shown ones.
                    foreach( string code in RKey.GetValue("Weather.CityList").ToString().Split(','))
                    {
                        if( code != "" && GetCityForAccuWeatherCode(code) == "" )
                        {
                            WOECode += "," + code;
                        }
                    }
                    RKey.SetValue("Weather.CityList", WOECode);
                    LoadCurrentList();
                }
                RKey.SetValue("Weather.ServerURLOverride", "http://weather.example/htcweather/forecastdata.php?ac=ACCESS_CODE&locCode=%25ls&version= 1&device=innovation");
            }
        }

        private void CurDeleteClicked(object sender, System.EventArgs e)
        {
            DeleteCurrent();
        }

        /// <summary>
        /// Clears the view and sets Weather.CityList to an empty string, without asking and without
        /// touching the database.
        /// </summary>
        private void CurDeleteAllClicked(object sender, System.EventArgs e)
        {
            lvCurrentCities.Items.Clear();
            RegistryKey RKey = Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
            if(RKey != null)
            {
                RKey.SetValue("Weather.CityList","");
            }
       }

        private void tbZipCode_GotFocus(object sender, EventArgs e)
        {
            Sip.Show();        
        }

        private void tbZipCode_LostFocus(object sender, EventArgs e)
        {
            Sip.Hide();        
        }

        /// <summary>
        /// The timer turns itself off before the slow load, so this handler runs once. Waiting for
        /// the first tick lets the form appear on the About page before InitDatabase blocks the UI
        /// thread. Afterwards the loading label and bar give way to the help text, and the US tab
        /// is selected.
        /// </summary>
        private void LoadTimer_Tick(object sender, EventArgs e)
        {
            LoadTimer.Enabled = false;
            InitDatabase();
            LoadingLabel.Visible = false;
            LoadingBar.Visible = false;
            HelpBox.Visible = true;
            tabControl1.SelectedIndex = PAGE_US;
        }
    }
}
