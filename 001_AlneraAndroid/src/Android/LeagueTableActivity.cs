/*
 * Shows a portrait league table of measures for one of three periods (last 7 days, this week, this
 * month) and can email it as a spreadsheet. OnResume and LoadStoreDetails call LeagueProgressing,
 * which fetches the details on a worker thread into both App.leagueDetails and the leagueDetails
 * field, then on the UI thread draws the current tab through LoadLeagueDetails and LoadStatus.
 * LoadStatus and SendEmail both take their rows from SortedLeagueData, which keeps the rows whose
 * TYPE matches the tab, orders them by CNRATE and fills each row's SummaryRows. The tab buttons
 * change CurrentTabName through LoadStatus, so the export follows the tab last shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using Java.IO;
using SpreadsheetGear;
using static ALNERA.Services.ALNERAService;
using Color = Android.Graphics.Color;

namespace ALNERA.Android
{
    [Activity(Label = "LeagueTableActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class LeagueTableActivity : ALNERACompatActivity
    {
        RecyclerView.LayoutManager mLayoutManagerSummary;
        IUIService uiService;
        IAlertService alertService;
        LeagueDetails leagueDetails = null;
        RecyclerView mSummaryRecyclerView, horizontalHeaderRecyclerView;
        Button email, filterButton;
        SummaryAdapter adapterSummary;
        ScrollView scrollView;
        TextView locationFooterValue, dayFooterValue;
        TextView locationFooterHeader, dayFooterHeader;
        /// <summary>
        /// selectedButton tracks which of the three tab buttons is marked Selected; each SelectTab
        /// method clears the old one before storing its sender here.
        /// </summary>
        private Button topbutton1, topbutton2, topbutton3, emailbtn, selectedButton;
        /// <summary>
        /// Set to Last_7_days in OnCreate and updated by LoadStatus; it picks the rows redrawn
        /// after a reload and the rows, subject and body of the email export.
        /// </summary>
        private EnumResourceLabels CurrentTabName { get; set; }
        /// <summary>
        /// Reloads league data each time the activity returns to the foreground; because Android
        /// calls OnResume after OnCreate, this is also where the first load happens.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            LeagueProgressing(false);
        }

        /// <summary>
        /// Shows a modal spinner, fetches league details for the session user and store on a new
        /// thread, then redraws the current tab on the UI thread.
        /// </summary>
        private void LeagueProgressing(bool isFilter)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The service call runs off the UI thread so the spinner can keep turning; view
            // changes are posted back through RunOnUiThread because Android views may only be
            // changed from the UI thread.
            new Thread(new ThreadStart(delegate
            {
                // The result goes both to the shared App.leagueDetails and to this activity's
                // field, which LoadLeagueDetails, SortedLeagueData and SendEmail read.
                App.leagueDetails = uiService.GetLeagueDetails(ALNERA.Services.AppSession.User, ALNERA.Services.AppSession.User.StoreId);
                leagueDetails = App.leagueDetails;

                RunOnUiThread(() =>
                {
                    // The dialog is dismissed on both the success and the failure path, so an
                    // error while drawing does not leave the spinner on screen.
                    try
                    {                            
                        LoadLeagueDetails(CurrentTabName);
                        progressDialog.Dismiss();
                    }
                    catch (Exception)
                    {
                        progressDialog.Dismiss();
                    }

                });
            })).Start();
        }

        /// <summary>
        /// Builds the view inside ContentFrame, creates the services, wires the three tab buttons
        /// and starts on the Last 7 days tab; data is not loaded here but in OnResume, which
        /// follows.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Full-screen and turn-screen-on flags are added to the window before the base
            // activity sets up its content.
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            Window.AddFlags(WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            // An empty LeagueDetails keeps the field non-null until the first fetch replaces it.
            leagueDetails = new LeagueDetails();
            uiService = new UIService();
            alertService = new AlertService();
            // ContentFrame already exists after base.OnCreate, so the league layout is inflated
            // into it and FindViewById below finds views from both layouts.
            FrameLayout frameLayout = (FrameLayout)FindViewById(Resource.Id.ContentFrame);
            LayoutInflater.Inflate(Resource.Layout.LeagueTable, frameLayout);
            LoadFilterControlDetails(this);
            filterButton = FindViewById<Button>(Resource.Id.filter);
            // The filter button only appears when the session user's filter data has ShowFilter
            // set.
            filterButton.Visibility = ALNERA.Services.AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;
            try
            {
                // Last_7_days is the starting tab, matching topbutton1 being drawn as selected
                // below.
                CurrentTabName = EnumResourceLabels.Last_7_days;
                mSummaryRecyclerView = FindViewById<RecyclerView>(Resource.Id.SummaryPercentageRecycler);
                mLayoutManagerSummary = new LinearLayoutManager(this);
                mSummaryRecyclerView.SetLayoutManager(mLayoutManagerSummary);
                locationFooterValue = FindViewById<TextView>(Resource.Id.lastUpdatedLocation);
                dayFooterValue = FindViewById<TextView>(Resource.Id.lastUpdatedDay);
                mSummaryRecyclerView.Focusable = false;
                scrollView = (ScrollView)FindViewById(Resource.Id.scrollView);
                email = FindViewById<Button>(Resource.Id.buttonEmail);
                email.Click += Email_Click;
                topbutton1 = FindViewById<Button>(Resource.Id.button1);
                topbutton2 = FindViewById<Button>(Resource.Id.button2);
                topbutton3 = FindViewById<Button>(Resource.Id.button3);

                // Only the first tab label is upper-cased; the other two show the resource text as
                // it is.
                topbutton1.Text = uiService.GetResourceValue(EnumResourceLabels.Last_7_days.ToString()).ToUpper();
                topbutton2.Text = uiService.GetResourceValue(EnumResourceLabels.this_Week.ToString());
                topbutton3.Text = uiService.GetResourceValue(EnumResourceLabels.this_month.ToString());
                locationFooterHeader = FindViewById<TextView>(Resource.Id.lastUpdatedLocationHeader);
                dayFooterHeader = FindViewById<TextView>(Resource.Id.lastUpdatedDayHeader);
                // emailbtn resolves the same buttonEmail view as email, so only its text is set
                // here; its click handler was attached through email.
                emailbtn = FindViewById<Button>(Resource.Id.buttonEmail);
                locationFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.Location.ToString()) + " : ";
                dayFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.Day.ToString()) + "  : ";
                emailbtn.Text = uiService.GetResourceValue(EnumResourceLabels.Email.ToString());

                // Tab 1 starts selected and tabs 2 and 3 unselected, and selectedButton is set to
                // match so the first SelectTab call clears the right button.
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);
                selectedButton = topbutton1;

                // Each handler passes its own button as sender so the SelectTab method can store
                // it in selectedButton.
                topbutton1.Click += delegate { SelectTab1(sender: topbutton1); };
                topbutton2.Click += delegate { SelectTab2(sender: topbutton2); };

                topbutton3.Click += delegate { SelectTab3(sender: topbutton3); };
            }
            catch { }
        }

        /// <summary>
        /// Draws the given tab only when uiService.ValidateObject accepts the fetched details for
        /// this activity; the return value reports leagueDetails.IsValid, and LeagueProgressing
        /// does not use it.
        /// </summary>
        private bool LoadLeagueDetails(EnumResourceLabels TabName)
        {
            if (uiService.ValidateObject(leagueDetails, this))
            {
                LoadStatus(TabName);
            }
            return leagueDetails.IsValid;
        }

        /// <summary>
        /// Rebuilds the whole table for one tab: title line, note, summary list, horizontal header
        /// strip and footer. The tab is stored in CurrentTabName first, so a later reload or export
        /// uses it even if a step below throws; any exception is shown as an alert with its
        /// message.
        /// </summary>
        private void LoadStatus(EnumResourceLabels TabName)
        {
            try
            {
                CurrentTabName = TabName;
                // The singleton RecyclerviewOffSet is handed to the summary adapter and is given
                // both the summary list and the header strip below.
                RecyclerviewOffSet recyclerviewOffSet = RecyclerviewOffSet.Instance;
                var leagueData = SortedLeagueData(TabName);

                TextView filterText = FindViewById<TextView>(Resource.Id.filterText);
                TextView note = FindViewById<TextView>(Resource.Id.note);
                TextView rank = FindViewById<TextView>(Resource.Id.rank);
                TextView group = FindViewById<TextView>(Resource.Id.group);
                TextView hierarchy = FindViewById<TextView>(Resource.Id.hierarchy);

                // The preferred name is the first entry with ShowOrder 1; with no such entry
                // prefName is empty and the location footer shows nothing.
                var preferredName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                string prefName = (preferredName != null) ? preferredName.Name : string.Empty;

                string hierarchyName = prefName;
                var groupText = uiService.GetResourceValue(EnumResourceLabels.Group.ToString());
                // Title rule: with entries, entry "0" of the dictionary supplies the hierarchy
                // name; with a null or empty dictionary, or a name equal to the localized Group
                // label, the title shows All. With no entries the title reads "<tab label> - All -
                // <yesterday>".
                if (dictionary != null && dictionary.Count > 0)
                {
                    hierarchyName = dictionary["0"] != null ? dictionary["0"].hierarchyName : "";
                }
                else
                {
                    hierarchyName = "All";
                }
                if (hierarchyName == groupText)
                {
                    hierarchyName = "All";
                }
                var tabLabel = uiService.GetResourceValue(TabName.ToString());

                if (prefName != null)
                {
                    // The date in the title is yesterday's, formatted dd-MMM-yyyy.
                    filterText.Text = string.Format(
                        "{0} - {1} - {2}", tabLabel, hierarchyName,
                        DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy"));
                }
                // The note text is only set when headers exist; otherwise the view keeps the text
                // it had.
                if (leagueData.leagueHeader != null)
                {
                    note.Text = uiService.GetResourceValue(EnumResourceLabels.NOTE.ToString());
                }

                recyclerviewOffSet.recyclerView = mSummaryRecyclerView;
                // A new adapter is created on each tab switch, so the previous tab's rows are
                // replaced entirely rather than merged.
                adapterSummary = new SummaryAdapter("League", leagueData.leagueMeasure.Count, leagueData, this, recyclerviewOffSet, EnumResourceLabels.SummaryView.ToString());
                mSummaryRecyclerView.SetAdapter(adapterSummary);
                mSummaryRecyclerView.RefreshDrawableState();

                horizontalHeaderRecyclerView = FindViewById<RecyclerView>(Resource.Id.summaryHeaderRecycler);
                LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                horizontalHeaderRecyclerView.SetLayoutManager(linearLayoutManager);
                horizontalHeaderRecyclerView.Focusable = false;
                var headerList = new List<string>();
                // i counts headers from 1, so the first header is left out of the strip.
                int i = 1;
                if (leagueData.leagueHeader != null)
                {
                    foreach (var header in leagueData.leagueHeader)
                    {
                        if (i != 1)
                        {
                            string headerStr = header.measuretext.ToUpper();
                            // Only headers whose upper-cased text equals one of these four enum
                            // names get a localized entry; any other header is dropped, so headers
                            // [X, CN_RATE, COS_VALUE, other] give a strip of two localized labels.
                            if (headerStr == EnumResourceLabels.CN_RATE.ToString())
                            {
                                headerList.Add(uiService.GetResourceValue(EnumResourceLabels.CN_RATE.ToString()));
                            }
                            else if (headerStr == EnumResourceLabels.COS_VALUE.ToString())
                            {
                                headerList.Add(uiService.GetResourceValue(EnumResourceLabels.COS_VALUE.ToString()));
                            }
                            else if (headerStr == EnumResourceLabels.COS_COUNT.ToString())
                            {
                                headerList.Add(uiService.GetResourceValue(EnumResourceLabels.COS_COUNT.ToString()));
                            }
                            else if (headerStr == EnumResourceLabels.COS_RATE.ToString())
                            {
                                headerList.Add(uiService.GetResourceValue(EnumResourceLabels.COS_RATE.ToString()));
                            }
                        }
                        i++;
                    }
                }
                var headerAddapter = new SummaryHorizotalAdapter(headerList, 0, true);
                horizontalHeaderRecyclerView.SetAdapter(headerAddapter);
                // Old scroll listeners are removed first because LoadStatus runs on every tab
                // switch and would otherwise add another listener each time.
                horizontalHeaderRecyclerView.ClearOnScrollListeners();
                horizontalHeaderRecyclerView.AddOnScrollListener(new CustomScrollListener());
                recyclerviewOffSet.headerRecyclerView = horizontalHeaderRecyclerView;

                horizontalHeaderRecyclerView.HorizontalScrollBarEnabled = false;
                // Scrolls back to the top so a newly drawn tab starts at its first row.
                scrollView.FullScroll(FocusSearchDirection.Up);

                if (prefName != null)
                {
                    locationFooterValue.Text = prefName;
                }
                // The footer day is yesterday, the same date as in the title.
                dayFooterValue.Text = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }
        private void Email_Click(object sender, EventArgs e)
        {
            SendEmail();
        }
        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }

        /// <summary>
        /// Turns a 1-based column number and a row into an A1-style address, e.g. row 3 and column
        /// 5 give "E3". Only columns 1 to 26 have letters; any other value, such as 0 or 27, falls
        /// to the default and gives column B.
        /// </summary>
        private string GetCellAddress(int currentRow, int endColumn)
        {
            switch (endColumn)
            {
                case 1:
                    return "A" + currentRow;
                case 2:
                    return "B" + currentRow;
                case 3:
                    return "C" + currentRow;
                case 4:
                    return "D" + currentRow;
                case 5:
                    return "E" + currentRow;
                case 6:
                    return "F" + currentRow;
                case 7:
                    return "G" + currentRow;
                case 8:
                    return "H" + currentRow;
                case 9:
                    return "I" + currentRow;
                case 10:
                    return "J" + currentRow;
                case 11:
                    return "K" + currentRow;
                case 12:
                    return "L" + currentRow;
                case 13:
                    return "M" + currentRow;
                case 14:
                    return "N" + currentRow;
                case 15:
                    return "O" + currentRow;
                case 16:
                    return "P" + currentRow;
                case 17:
                    return "Q" + currentRow;
                case 18:
                    return "R" + currentRow;
                case 19:
                    return "S" + currentRow;
                case 20:
                    return "T" + currentRow;
                case 21:
                    return "U" + currentRow;
                case 22:
                    return "V" + currentRow;
                case 23:
                    return "W" + currentRow;
                case 24:
                    return "X" + currentRow;
                case 25:
                    return "Y" + currentRow;
                case 26:
                    return "Z" + currentRow;

                default:
                    return "B" + currentRow;
            }
        }
        /// <summary>
        /// Exports the current tab to an Excel 97-2003 workbook in the external cache and opens a
        /// chooser to send it as an attachment. Nothing is built when the fetched details lack
        /// measures or headers; errors are shown as an alert, and the workbook is closed on every
        /// path.
        /// </summary>
        private void SendEmail()
        {
            IWorkbook workbook = null;
            try
            {
                if (leagueDetails.leagueMeasure != null && leagueDetails.leagueHeader != null)
                {
                    var tabLabel = uiService.GetResourceValue(CurrentTabName.ToString());

                    var preferredName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                    string prefName = (preferredName != null) ? preferredName.Name : string.Empty;

                    workbook = Factory.GetWorkbook();
                    IWorksheet worksheet = workbook.Worksheets["Sheet1"];
                    IRange cells = worksheet.Cells;
                    // The rows come from the same SortedLeagueData call as the screen, so the
                    // export matches the tab last drawn.
                    var leagueData = SortedLeagueData(CurrentTabName);

                    string headerName = prefName;

                    var groupText = uiService.GetResourceValue(EnumResourceLabels.Group.ToString());
                    // The title cell uses the same hierarchy rule as LoadStatus: dictionary entry
                    // "0", otherwise All, and All again when the name equals the Group label.
                    if (dictionary != null && dictionary.Count > 0)
                    {
                        headerName = dictionary["0"] != null ? dictionary["0"].hierarchyName : "";
                    }
                    else
                    {
                        headerName = "All";
                    }

                    if (headerName == groupText)
                    {
                        headerName = "All";
                    }

                    var headerCell = cells["A1"];
                    headerCell.Value = string.Format(
                        "{0} - {1} - {2}", tabLabel, headerName,
                        DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy"));
                    headerCell.HorizontalAlignment = HAlign.Left;
                    headerCell.VerticalAlignment = VAlign.Center;
                    headerCell.Interior.Color = SpreadsheetGear.Color.FromArgb(39, 177, 185);
                    headerCell.Font.Size = headerCell.Font.Size + 1;
                    headerCell.Font.Bold = true;
                    headerCell.Font.Color = SpreadsheetGear.Color.FromArgb(255, 255, 255);
                    // Row 1 is the title merged across A1:E1, since GetCellAddress(1, 5) gives
                    // "E1".
                    var endColumn = 5;
                    var currentRow = 1;
                    var range = cells[string.Format("A1:{0}", GetCellAddress(currentRow, endColumn))];
                    range.Merge();
                    currentRow = currentRow + 1;
                    // Row 2 holds five header cells A to E; when leagueHeader has fewer than five
                    // entries the rest stay blank. The first column is left-aligned and 35 wide,
                    // the others centred and 22 wide; the fixed width set after AutoFit is the one
                    // that remains.
                    for (var cellCount = 0; cellCount < 5; cellCount++)
                    {
                        // Each range is a single cell, e.g. "C2:C2" when cellCount is 2.
                        IRange headerCells = cells[string.Format("{0}:{1}", GetCellAddress(currentRow, cellCount + 1), GetCellAddress(currentRow, cellCount + 1))];
                        headerCells.Value = leagueData.leagueHeader.Count > cellCount ? leagueData.leagueHeader[cellCount].measuretext : string.Empty;
                        headerCells.HorizontalAlignment = cellCount == 0 ? HAlign.Left : HAlign.Center;
                        headerCells.VerticalAlignment = VAlign.Center;
                        headerCells.Interior.Color = SpreadsheetGear.Color.FromArgb(39, 177, 185);
                        headerCells.Font.Size = headerCells.Font.Size + 1;
                        headerCells.Font.Bold = true;
                        headerCells.Font.Color = SpreadsheetGear.Color.FromArgb(255, 255, 255);
                        headerCells.Columns.AutoFit();
                        headerCells.ColumnWidth = cellCount == 0 ? 35 : 22;
                    }
                    currentRow = currentRow + 1;
                    // From row 3 each sorted measure gets one row: column A holds its 1-based rank
                    // and its SummaryRows values follow, so the top measure lands in row 3 with
                    // rank 1.
                    for (var i = 0; i < leagueData.leagueMeasure.Count; i++)
                    {
                        IRange c = cells[string.Format("{0}:{1}", GetCellAddress(currentRow, 1), GetCellAddress(currentRow, 1))];
                        c.Value = (i + 1).ToString();
                        c.HorizontalAlignment = HAlign.Left;
                        c.VerticalAlignment = VAlign.Center;
                        // Values start at column 2 (B) and move one column right per value.
                        var cellStartChar = 2;
                        foreach (string cellValue in leagueData.leagueMeasure[i].SummaryRows)
                        {
                            IRange cell = cells[string.Format("{0}:{1}", GetCellAddress(currentRow, cellStartChar), GetCellAddress(currentRow, cellStartChar))];
                            cell.Value = cellValue;
                            cell.HorizontalAlignment = HAlign.Center;
                            cell.VerticalAlignment = VAlign.Center;
                            cellStartChar = cellStartChar + 1;
                        }
                        currentRow = currentRow + 1;
                    }
                    currentRow = currentRow + 1;
                    // The file name carries the save time as ddMMyyyy-hhmm, where hh is the
                    // 12-hour clock, and the file goes to the first external cache directory.
                    string filePath = Path.Combine(GetExternalCacheDirs()[0].AbsolutePath, string.Format("LEAGUE_{0}.xls", DateTime.Now.ToString("ddMMyyyy-hhmm")));
                    workbook.SaveAs(filePath, FileFormat.Excel8);

                    Java.IO.File file = new Java.IO.File(filePath);
                    // The file is shared through a content URI from the app's FileProvider, using
                    // the authority "<package name>.fileprovider", because a receiving app cannot
                    // open a raw path into this app's storage.
                    global::Android.Net.Uri uri = FileProvider.GetUriForFile(global::Android.App.Application.Context, global::Android.App.Application.Context.PackageName + ".fileprovider", file);
                    var emailIntent = new Intent(Intent.ActionSend);
                    // The message/rfc822 type makes the chooser offer mail apps.
                    emailIntent.SetType("message/rfc822");
                    emailIntent.AddFlags(ActivityFlags.NewTask);
                    string[] recipients = { "" };
                    emailIntent.PutExtra(Intent.ExtraEmail, recipients);
                    // Subject and body use the same text chosen by tab: this week and this month
                    // get a suffix, while Last 7 days and any other tab get the plain title.
                    if (CurrentTabName == EnumResourceLabels.Last_7_days)
                        emailIntent.PutExtra(Intent.ExtraSubject, $"Alnera Retail Performance - League Table");
                    else if (CurrentTabName == EnumResourceLabels.this_Week)
                        emailIntent.PutExtra(Intent.ExtraSubject, $"Alnera Retail Performance - League Table for this Week");
                    else if (CurrentTabName == EnumResourceLabels.this_month)
                        emailIntent.PutExtra(Intent.ExtraSubject, $"Alnera Retail Performance - League  Table for this Month");
                    else
                        emailIntent.PutExtra(Intent.ExtraSubject, $"Alnera Retail Performance - League Table");
                    emailIntent.PutExtra(Intent.ExtraStream, uri);
                    if (CurrentTabName == EnumResourceLabels.Last_7_days)
                        emailIntent.PutExtra(Intent.ExtraText, $"Alnera Retail Performance - League Table");
                    else if (CurrentTabName == EnumResourceLabels.this_Week)
                        emailIntent.PutExtra(Intent.ExtraText, $"Alnera Retail Performance - League Table for this Week");
                    else if (CurrentTabName == EnumResourceLabels.this_month)
                        emailIntent.PutExtra(Intent.ExtraText, $"Alnera Retail Performance - League  Table for this Month");
                    else
                        emailIntent.PutExtra(Intent.ExtraText, $"Alnera Retail Performance - League Table");
                    // GrantReadUriPermission lets the chosen mail app read the attachment through
                    // the content URI.
                    emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    // The chooser lets the user pick the app; request code 12 identifies this
                    // call.
                    StartActivityForResult(Intent.CreateChooser(emailIntent, "Send Email"), 12);
                }
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
            finally
            {
                // Closing in finally releases the workbook even when saving or sharing throws; the
                // null-conditional covers the case where it was never created because measures or
                // headers were missing.
                workbook?.Close();
            }
        }
        /// <summary>
        /// After the base class applies the chosen store, the data is fetched again and the current
        /// tab redrawn.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            LeagueProgressing(true);
        }

        /// <summary>
        /// Marks the month tab selected, restyles the three tabs and redraws with this month's
        /// rows; the two methods below do the same for their own tabs.
        /// </summary>
        private void SelectTab3(object sender)
        {
            try
            {
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                LoadStatus(EnumResourceLabels.this_month);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Week tab: same steps as SelectTab3, drawing this week's rows.
        /// </summary>
        private void SelectTab2(object sender)
        {
            try
            {
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);
                LoadStatus(EnumResourceLabels.this_Week);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Last 7 days tab: same steps as SelectTab3, drawing the last 7 days' rows.
        /// </summary>
        private void SelectTab1(object sender)
        {
            try
            {
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);
                LoadStatus(EnumResourceLabels.Last_7_days);
            }
            catch
            {

            }
        }

        /// <summary>
        /// The outer tabs (button1, button3) use selected or normal drawables and ignore color; any
        /// other button, here the middle tab, is filled with the plain color, Rgb(31, 73, 125) when
        /// selected and Rgb(144, 144, 144) otherwise as the callers pass it.
        /// </summary>
        private void ChangeTabBackgroundColor(Button button, Color color, bool isSelected)
        {
            switch (button.Id)
            {
                case Resource.Id.button1:
                    button.Background = isSelected ?
                        Resources.GetDrawable(Resource.Drawable.tabsq_left) :
                        Resources.GetDrawable(Resource.Drawable.tabsq_left_normal);
                    break;
                case Resource.Id.button3:
                    button.Background = isSelected ?
                        Resources.GetDrawable(Resource.Drawable.tabsq_right) :
                        Resources.GetDrawable(Resource.Drawable.tabsq_right_normal);
                    break;
                default:
                    button.SetBackgroundColor(color);
                    break;
            }
        }

        /// <summary>
        /// Builds a new LeagueDetails for one tab: keeps the measures whose TYPE equals the tab
        /// name, orders them by CNRATE descending, shares the original headers and refills each
        /// kept measure's SummaryRows from its property values. With a null leagueDetails it
        /// returns an empty LeagueDetails.
        /// </summary>
        private LeagueDetails SortedLeagueData(EnumResourceLabels TabName)
        {

            var props = typeof(LeagueMeasureModel).GetProperties();
            var property = new LeagueMeasureModel();

            var sortLeagueData = new LeagueDetails();
            if (leagueDetails != null)
            {
                // The match ignores case on the enum name, so a TYPE of "last_7_days" matches
                // Last_7_days.
                var latestDataList = leagueDetails.leagueMeasure.Where(i => i.TYPE.ToLower() == TabName.ToString().ToLower()).ToList();
                var latestDataList1 = new List<LeagueMeasureModel>();
                foreach (var item in latestDataList)
                {
                    var rate = item.CNRATE.Replace(" ", "");
                    latestDataList1.Add(item);
                }

                // CNRATE is parsed after removing "%", so "12.5%" sorts as 12.5 and ranks above
                // "9%"; a value that still does not parse as a float throws, and LoadStatus or
                // SendEmail then shows the message as an alert.
                List<LeagueMeasureModel> result = latestDataList1.OrderByDescending(s => float.Parse(s.CNRATE.Replace("%", ""))).ToList();
                // The header list is the same object as in leagueDetails, not a copy.
                sortLeagueData.leagueHeader = leagueDetails.leagueHeader;
                sortLeagueData.leagueMeasure = result;
                if (sortLeagueData.leagueMeasure != null)
                {
                    // The kept items are the same objects as in leagueDetails, so SummaryRows is
                    // rebuilt on them in place every time a tab is drawn or exported.
                    foreach (LeagueMeasureModel item in sortLeagueData.leagueMeasure)
                    {
                        item.SummaryRows = new List<string>();
                        int i = 1;

                        // Properties are read by reflection from index 1, so the first property
                        // returned by GetProperties is skipped, as are TYPE and SummaryRows; each
                        // remaining value becomes one cell, in the order GetProperties returns
                        // them.
                        for (var j = 1; j < props.Count(); j++)
                        {
                            if (item != null && props[j].Name != null && props[j].Name != "TYPE" && props[j].Name != "SummaryRows")
                            {
                                item.SummaryRows.Add(property.GetType().GetProperty(props[j].Name).GetValue(item, null).ToString());
                            }
                            i++;
                        }
                    }
                }
            }
            return sortLeagueData;
        }
    }
}
