/*
 * Shows a daily performance summary with a table of measures, a comments list and a horizontally
 * scrolling header row, and can export the same data as a spreadsheet sent by email. OnCreate only
 * binds views. OnResume, and each store selection through LoadStoreDetails, call
 * SummaryProgressing, which fetches the data on a worker thread, stores it in App.summaryDetails
 * and the summaryDetails field, then fills the views on the UI thread.
 * AppSession.User.PreferredSelectedMeasure sets how many measure columns appear both on screen and
 * in the workbook. SendEmail reads the SummaryRows lists that LoadSummeryDetails builds, so a load
 * must finish before an export includes any measure values.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using static Android.Views.View;
using System.Collections.Generic;
using ALNERA.Services;
using Android.Widget;
using Android.Support.V7.Widget;
using ALNERA.Android.Common;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using SpreadsheetGear;
using System.Reflection;
using System.Linq;
using System.IO;
using Java.IO;
using System.Threading;
using static ALNERA.Services.ALNERAService;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "SummaryActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SummaryActivity : ALNERACompatActivity
    {
        private RecyclerView.LayoutManager mLayoutManagerSummary, mLayoutManagerComments;
        IUIService uiService;
        IAlertService alertService;
        /// <summary>
        /// Starts as an empty instance from OnCreate and is replaced by each background fetch.
        /// SendEmail exports whatever this field holds at the moment it is clicked.
        /// </summary>
        SummaryDetails summaryDetails;
        RecyclerView mSummaryRecyclerView;
        RecyclerView horizontalHeaderRecyclerView, mCommentsRecyclerView;
        Button email;
        Button filterButton;
        SummaryAdapter adapterSummary, adapterComments;
        ScrollView scrollView;
        TextView locationFooterValue, dayFooterValue, locationFooterHeader, dayFooterHeader, emailbtn;
        bool isEmailButtonClicked;
        /// <summary>
        /// Runs after OnCreate and again on every return to the screen, including the return from
        /// the email chooser, so the summary is fetched again each time.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SummaryProgressing(false);
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            summaryDetails = new SummaryDetails();
            uiService = new UIService();
            alertService = new AlertService();

            FrameLayout contentFrame = (FrameLayout)FindViewById(Resource.Id.content_frame);
            LayoutInflater.Inflate(Resource.Layout.Summary, contentFrame);
            // Runs before the filter button is looked up, passing this activity so the base class
            // can set up its filter controls.
            LoadFilterControlDetails(this);

            filterButton = FindViewById<Button>(Resource.Id.filter_btn);
            // The filter button is shown only when the session's filter data says to show it.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;

            locationFooterHeader = FindViewById<TextView>(Resource.Id.locationFooterHeader);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.dayFooterHeader);
            emailbtn = FindViewById<Button>(Resource.Id.alnera_email);
            // Labels are looked up by the enum member's name, so each enum name must exist as a
            // resource key.
            locationFooterHeader.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.Outlets)) + " : ";
            dayFooterHeader.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.day)) + "  : ";
            emailbtn.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.email));
            try
            {
                mSummaryRecyclerView = FindViewById<RecyclerView>(Resource.Id.summaryrecyclerView);
                mLayoutManagerSummary = new LinearLayoutManager(this);
                mSummaryRecyclerView.SetLayoutManager(mLayoutManagerSummary);
                mCommentsRecyclerView = FindViewById<RecyclerView>(Resource.Id.commentsrecyclerView);
                mLayoutManagerComments = new LinearLayoutManager(this);
                mCommentsRecyclerView.SetLayoutManager(mLayoutManagerComments);
                locationFooterValue = FindViewById<TextView>(Resource.Id.tvlocationname);
                dayFooterValue = FindViewById<TextView>(Resource.Id.tvday);


                // Taking focus away from the nested lists works together with FullScroll(Up) after
                // loading to keep the enclosing ScrollView from jumping to a list.
                mSummaryRecyclerView.Focusable = false;
                mCommentsRecyclerView.Focusable = false;
                scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
                email = FindViewById<Button>(Resource.Id.alnera_email);
                // email and emailbtn refer to the same view id, so this handler is the only click
                // action on that button.
                email.Click += Email_Click;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Shows a modal spinner and fetches the summary on a new thread, so the network or service
        /// call does not block the UI. Views may only be touched on the UI thread, so the result is
        /// applied through RunOnUiThread. The dialog is dismissed both on success and when loading
        /// throws.
        /// </summary>
        void SummaryProgressing(bool isFilter)
        {
            ProgressDialog progress = ProgressDialog.Show(this, "", "Please wait...", true);
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            new Thread(delegate () {
                App.summaryDetails = uiService.GetSummaryDetails(AppSession.User);
                summaryDetails = App.summaryDetails;
                RunOnUiThread(() => { try { LoadSummeryDetails(); progress.Dismiss(); } catch (Exception ex) { progress.Dismiss(); } });
            }).Start();
        }
        private void LoadSummeryDetails()
        {
            try
            {

                RecyclerviewOffSet recyclerviewOffSet = RecyclerviewOffSet.Instance;
                // Reflection picks the properties whose names contain "measurE" (case-sensitive),
                // in the order GetProperties returns them. Only the first PreferredSelectedMeasure
                // of these are copied, as strings, into each item's SummaryRows. For example, with
                // four such properties and PreferredSelectedMeasure = 2, the first two values are
                // added and i ends at 5.
                PropertyInfo[] info = typeof(SummaryMeasureModel).GetProperties();
                SummaryMeasureModel measureModel = new SummaryMeasureModel();
                if (summaryDetails != null)
                {
                    if (summaryDetails.summaryMeasure != null)
                        foreach (var item in summaryDetails.summaryMeasure)
                        {
                            // SummaryRows is rebuilt from scratch on each load, so repeated
                            // resumes do not add duplicate values.
                            item.SummaryRows = new List<string>();
                            int i = 1;
                            for (int j = 0; j < info.Count(); j++)
                            {
                                if (info[j].Name.Contains("measurE"))
                                {
                                    if (i <= AppSession.User.PreferredSelectedMeasure)
                                    {
                                        if (item != null && info[j].Name != null)
                                            item.SummaryRows.Add(measureModel.GetType().GetProperty(info[j].Name).GetValue(item, null).ToString());
                                    }
                                    i++;
                                }
                            }
                        }
                    if (uiService.ValidateObject(summaryDetails, this))
                    {
                        TextView tvtitle = FindViewById<TextView>(Resource.Id.tvtitle);
                        TextView tvmeasure0 = FindViewById<TextView>(Resource.Id.tvmeasure0);
                        TextView tvmeasure1 = FindViewById<TextView>(Resource.Id.tvmeasure1);
                        TextView tvmeasure2 = FindViewById<TextView>(Resource.Id.tvmeasure2);
                        TextView tvmeasure3 = FindViewById<TextView>(Resource.Id.tvmeasure3);
                        
                        // The name comes from the preferred entry with ShowOrder 1. When no such
                        // entry exists it falls back to an empty string, and the title and footer
                        // are still set.
                        PreferenceName prefName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                        string name = prefName != null ? prefName.Name : string.Empty;
                        string measureTitle = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.measure));
                        if (name != null)
                            tvtitle.Text = measureTitle + " - " + name + " - " + DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");

                        // The first column heading is always the fixed comparison label and is not
                        // taken from summaryHeader[0].
                        if (summaryDetails.summaryHeader != null)
                            tvmeasure0.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.comparison));
                        if (summaryDetails.summaryHeader != null)
                            tvmeasure1.Text = summaryDetails.summaryHeader.Count > 1 ? summaryDetails.summaryHeader[1].measuretext : string.Empty;
                        tvmeasure2.Text = string.Empty;
                        tvmeasure3.Text = string.Empty;
                        // Header entries 2 and 3 appear only when the preferred measure count
                        // reaches 2 and 3. For example, with PreferredSelectedMeasure = 2,
                        // tvmeasure1 and tvmeasure2 are filled and tvmeasure3 stays blank. The
                        // Count checks guard against a short header list.
                        if (AppSession.User.PreferredSelectedMeasure > 1)
                            if (summaryDetails.summaryHeader != null)
                                tvmeasure2.Text = summaryDetails.summaryHeader.Count > 2 ? summaryDetails.summaryHeader[2].measuretext : string.Empty;
                        if (AppSession.User.PreferredSelectedMeasure > 2)
                            if (summaryDetails.summaryHeader != null)
                                tvmeasure3.Text = summaryDetails.summaryHeader.Count > 3 ? summaryDetails.summaryHeader[3].measuretext : string.Empty;


                        // RecyclerviewOffSet is a shared singleton that holds both the summary
                        // list and, further down, the header list, so their scroll positions can
                        // be linked.
                        recyclerviewOffSet.recyclerView = mSummaryRecyclerView; //* for vertical scrolling for first column
                        adapterSummary = new SummaryAdapter("Summary", summaryDetails.summaryMeasure.Count, summaryDetails, this,
                                                                recyclerviewOffSet, Convert.ToString(EnumResourceLabels.measure));
                        mSummaryRecyclerView.SetAdapter(adapterSummary);
                        mSummaryRecyclerView.RefreshDrawableState();

                        var totalNumberOfStoresVisitedTitle = FindViewById<TextView>(Resource.Id.totalNumberOfStoresVisitedTitle);
                        var totalNumberOfStoresOpenTitle = FindViewById<TextView>(Resource.Id.totalNumberOfStoresOpenTitle);
                        var totalNumberOfReportableInvalidsTitle = FindViewById<TextView>(Resource.Id.totalNumberOfReportableInvalidsTitle);
                        var totalNumberOfNonReportableInvalidsTitle = FindViewById<TextView>(Resource.Id.totalNumberOfNonReportableInvalidsTitle);
                        // These four titles take resource text; the first one shows the comments
                        // label.
                        totalNumberOfStoresVisitedTitle.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.comments));
                        totalNumberOfStoresOpenTitle.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.totalNumberOfStoresOpen));
                        totalNumberOfReportableInvalidsTitle.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.totalNumberOfReportableInvalids));
                        totalNumberOfNonReportableInvalidsTitle.Text = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.totalNumberOfNonReportableInvalids));

                        // One comments row is created per diary entry. The same shared offset
                        // instance is passed here as for the summary list.
                        adapterComments = new SummaryAdapter("Comments", summaryDetails.summarydiary.Count, summaryDetails, this,
                                                                RecyclerviewOffSet.Instance, Convert.ToString(EnumResourceLabels.measure));
                        mCommentsRecyclerView.SetAdapter(adapterComments);
                        mCommentsRecyclerView.RefreshDrawableState();


                        horizontalHeaderRecyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view);
                        LinearLayoutManager mLayoutManagerHorizontal = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                        horizontalHeaderRecyclerView.SetLayoutManager(mLayoutManagerHorizontal);
                        horizontalHeaderRecyclerView.Focusable = false;

                        // Skips the first header entry (the comparison column) and keeps the next
                        // PreferredSelectedMeasure entries. For example, with
                        // PreferredSelectedMeasure = 3 and five headers, i = 2, 3 and 4 pass,
                        // which are indexes 1 to 3.
                        List<string> headerData = new List<string>();
                        var i = 1;
                        if (summaryDetails.summaryHeader != null)
                            foreach (var item in summaryDetails.summaryHeader)
                            {
                                if (i <= AppSession.User.PreferredSelectedMeasure + 1 && i != 1)
                                {
                                    headerData.Add(item.measuretext);
                                }
                                i++;
                            }
                        SummaryHorizotalAdapter adapter = new SummaryHorizotalAdapter(headerData, 0, true);
                        horizontalHeaderRecyclerView.SetAdapter(adapter);
                        // Listeners are cleared before one is added because this method runs on
                        // every resume. Without the clear, scroll listeners would pile up.
                        horizontalHeaderRecyclerView.ClearOnScrollListeners();
                        horizontalHeaderRecyclerView.AddOnScrollListener(new CustomScrollListener());
                        /*   for horizontal scrolling of
                         *  first and second columns
                         */
                        recyclerviewOffSet.headerRecyclerView = horizontalHeaderRecyclerView;


                        horizontalHeaderRecyclerView.HorizontalScrollBarEnabled = false;
                        scrollView.FullScroll(FocusSearchDirection.Up);
                        if (name != null)
                            locationFooterValue.Text = name;
                        dayFooterValue.Text = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure while filling the views is shown to the user as an alert with the
                // exception message.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }
        private void Email_Click(object sender, EventArgs e)
        {
            isEmailButtonClicked = true;
            SendEmail();
        }
        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }
        /// <summary>
        /// Turns a 1-based column number and a row into an A1-style cell address. For example, (3,
        /// 4) gives "D3". Columns 1 to 26 map to A to Z, and any other value falls back to column
        /// B.
        /// </summary>
        private string GetCellAddress(int currentRow, int endColumn)
        {
            switch (endColumn)
            {
                case 1: return "A" + currentRow;
                case 2: return "B" + currentRow;
                case 3: return "C" + currentRow;
                case 4: return "D" + currentRow;
                case 5: return "E" + currentRow;
                case 6: return "F" + currentRow;
                case 7: return "G" + currentRow;
                case 8: return "H" + currentRow;
                case 9: return "I" + currentRow;
                case 10: return "J" + currentRow;
                case 11: return "K" + currentRow;
                case 12: return "L" + currentRow;
                case 13: return "M" + currentRow;
                case 14: return "N" + currentRow;
                case 15: return "O" + currentRow;
                case 16: return "P" + currentRow;
                case 17: return "Q" + currentRow;
                case 18: return "R" + currentRow;
                case 19: return "S" + currentRow;
                case 20: return "T" + currentRow;
                case 21: return "U" + currentRow;
                case 22: return "V" + currentRow;
                case 23: return "W" + currentRow;
                case 24: return "X" + currentRow;
                case 25: return "Y" + currentRow;
                case 26: return "Z" + currentRow;
                default: return "B" + currentRow;
            }
        }
        /// <summary>
        /// Builds a workbook only when the measure, header and diary lists are all present. Its
        /// layout is: row 1 a merged title, row 2 the measure headings, one row per measure, a
        /// blank row, a merged comments title, a comments heading row, then one row per diary
        /// entry. The workbook is saved as an Excel 97 .xls file in the external cache and offered
        /// to email apps through a FileProvider URI.
        /// </summary>
        private void SendEmail()
        {
            IWorkbook workbook = null;
            try
            {
                if (summaryDetails.summarydiary != null && summaryDetails.summaryMeasure != null && summaryDetails.summaryHeader != null)
                {
                    workbook = Factory.GetWorkbook();
                    var measureTitle = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.measure));
                    PreferenceName prefName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                    string name = prefName != null ? prefName.Name : string.Empty;
                    // "Sheet1" is the worksheet a new SpreadsheetGear workbook starts with.
                    IWorksheet sheet = workbook.Worksheets["Sheet1"];
                    IRange range = sheet.Cells;
                    IRange rangeA1 = range["A1"];
                    rangeA1.Value = measureTitle + " - " + name + " - " + DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
                    rangeA1.HorizontalAlignment = HAlign.Center;
                    rangeA1.VerticalAlignment = VAlign.Center;
                    rangeA1.Interior.Color = Color.FromArgb(39, 177, 185);
                    rangeA1.Font.Size += 1;
                    rangeA1.Font.Bold = true;
                    rangeA1.Font.Color = Color.FromArgb(255, 255, 255);

                    // One label column plus one column per preferred measure. For example,
                    // PreferredSelectedMeasure = 3 gives endColumnIndex 4, so the title merges
                    // A1:D1.
                    var endColumnIndex = AppSession.User.PreferredSelectedMeasure + 1;
                    var currentRow = 1;

                    var summaryTitleRange = range[string.Format("A1:{0}", GetCellAddress(currentRow, endColumnIndex))];
                    summaryTitleRange.Merge();

                    currentRow = currentRow + 1;
                    // Writes headings from header index 0 up to PreferredSelectedMeasure. Missing
                    // entries become blank cells. AutoFit runs first and is then overridden by a
                    // fixed width: 35 for column A and 22 for the others.
                    for (int i = 0; i < AppSession.User.PreferredSelectedMeasure + 1; i++)
                    {
                        IRange rangeHeader = range[string.Format("{0}:{1}", GetCellAddress(currentRow, i + 1), GetCellAddress(currentRow, i + 1))];
                        rangeHeader.Value = summaryDetails.summaryHeader.Count > i ? summaryDetails.summaryHeader[i].measuretext : string.Empty;
                        rangeHeader.HorizontalAlignment = i == 0 ? HAlign.Center : HAlign.Right;
                        rangeHeader.VerticalAlignment = VAlign.Center;
                        rangeHeader.Interior.Color = Color.FromArgb(39, 177, 185);
                        rangeHeader.Font.Size += 1;
                        rangeHeader.Font.Bold = true;
                        rangeHeader.Font.Color = Color.FromArgb(255, 255, 255);
                        rangeHeader.Columns.AutoFit();
                        rangeHeader.ColumnWidth = i == 0 ? 35 : 22;
                    }

                    currentRow = currentRow + 1;
                    //summaryMeasure
                    for (int i = 0; i < summaryDetails.summaryMeasure.Count; i++)
                    {
                        // The measure name goes in column A, and its SummaryRows values fill
                        // columns from B onward. Those rows exist only after LoadSummeryDetails
                        // has run for this data.
                        IRange rangeMeasure = (range[string.Format("{0}:{1}", GetCellAddress(currentRow, 1), GetCellAddress(currentRow, 1))]);
                        rangeMeasure.Value = summaryDetails.summaryMeasure[i].name;
                        rangeMeasure.HorizontalAlignment = HAlign.Center;
                        rangeMeasure.VerticalAlignment = VAlign.Center;
                        var measureArrayIndex = 2;
                        foreach (var item in summaryDetails.summaryMeasure[i].SummaryRows)
                        {
                            IRange rangeMeasureColumn = (range[string.Format("{0}:{1}", GetCellAddress(currentRow, measureArrayIndex), GetCellAddress(currentRow, measureArrayIndex))]);
                            rangeMeasureColumn.Value = item;
                            rangeMeasureColumn.HorizontalAlignment = HAlign.Right;
                            rangeMeasureColumn.VerticalAlignment = VAlign.Center;
                            measureArrayIndex++;
                        }

                        currentRow = currentRow + 1;
                    }
                    // Leaves one empty row between the measures and the comments block.
                    currentRow = currentRow + 1;
                    // The comment columns follow SummaryDiaryModel's property order, and each
                    // heading is the resource text keyed by a property name.
                    PropertyInfo[] info = typeof(SummaryDiaryModel).GetProperties();
                    IRange rangecommement = range["A" + currentRow];
                    rangecommement.Value = uiService.GetResourceValue(Convert.ToString(EnumResourceLabels.comments));
                    rangecommement.HorizontalAlignment = HAlign.Center;
                    rangecommement.VerticalAlignment = VAlign.Center;
                    rangecommement.Interior.Color = Color.FromArgb(39, 177, 185);
                    rangecommement.Font.Size += 1;
                    rangecommement.Font.Bold = true;
                    rangecommement.Font.Color = Color.FromArgb(255, 255, 255);
                    // The comments title is merged across one more column than there are diary
                    // properties. For example, four properties merge A to E, and the heading loop
                    // leaves column E blank.
                    var commentTitleRange = range[string.Format("A{0}:{1}", currentRow, GetCellAddress(currentRow, info.Count() + 1))];
                    commentTitleRange.Merge();

                    currentRow = currentRow + 1;
                    var commentColumn = 0;
                    for (int i = 0; i < info.Count() + 1; i++)
                    {
                        IRange rangeComment = range[string.Format("{0}:{1}", GetCellAddress(currentRow, commentColumn + 1), GetCellAddress(currentRow, commentColumn + 1))];
                        rangeComment.Value = i < info.Count() ? uiService.GetResourceValue(info[i].Name) : string.Empty;
                        rangeComment.HorizontalAlignment = commentColumn == 0 ? HAlign.Center : HAlign.Right;
                        rangeComment.VerticalAlignment = VAlign.Center;
                        rangeComment.Interior.Color = Color.FromArgb(39, 177, 185);
                        rangeComment.Font.Size += 1;
                        rangeComment.Font.Bold = true;
                        rangeComment.Font.Color = Color.FromArgb(255, 255, 255);
                        rangeComment.Columns.AutoFit();
                        rangeComment.ColumnWidth = i == 0 ? 35 : 22;
                        commentColumn++;
                    }
                    currentRow = currentRow + 1;
                    foreach (var diaryEntry in summaryDetails.summarydiary)
                    {
                        commentColumn = 0;
                        for (int i = 0; i < info.Count() + 1; i++)
                        {
                            IRange rangeComment = range[string.Format("{0}:{1}", GetCellAddress(currentRow, commentColumn + 1), GetCellAddress(currentRow, commentColumn + 1))];
                            // Each cell reads the property of the same name from the entry by
                            // reflection. A null entry produces a blank row, and the extra last
                            // column is always blank.
                            string commentData = diaryEntry != null ? (i < info.Count() ? diaryEntry.GetType().GetProperty(info[i].Name).GetValue(diaryEntry, null).ToString() : string.Empty) : string.Empty;
                            rangeComment.Value = commentData;
                            rangeComment.HorizontalAlignment = commentColumn == 0 ? HAlign.Center : HAlign.Right;
                            rangeComment.VerticalAlignment = VAlign.Center;
                            commentColumn++;
                        }
                        currentRow = currentRow + 1;
                    }
                    // The file goes to the first external cache directory, named with the current
                    // day and time down to the minute.
                    string path = this.GetExternalCacheDirs()[0].AbsolutePath;
                    string fileName = string.Format("Summary_{0}.xls", DateTime.Now.ToString("ddMMyyyy-hhmm"));
                    string filePath = Path.Combine(path, fileName);
                    workbook.SaveAs(filePath, FileFormat.Excel8);
                    Java.IO.File file = new Java.IO.File(filePath);
                    // FileProvider needs this authority, the package name plus ".fileprovider", to
                    // match a provider declared for the app. The file is shared as a content URI
                    // instead of a raw path.
                    global::Android.Net.Uri uri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", file);

                    Intent intent = new Intent(global::Android.Content.Intent.ActionSend);
                    // The message/rfc822 type narrows the chooser to email-capable apps. The
                    // recipient list holds a single empty address.
                    intent.SetType("message/rfc822");
                    intent.AddFlags(ActivityFlags.NewTask);
                    String[] mailto = { "" };
                    intent.PutExtra(Intent.ExtraEmail, mailto);
                    intent.PutExtra(Intent.ExtraSubject, "Alnera Retail Performance - Summary");
                    intent.PutExtra(Intent.ExtraStream, uri);
                    intent.PutExtra(Intent.ExtraText, "Alnera Retail Performance - Summary");

                    // Lets the chosen app read the attached content URI.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    StartActivityForResult(Intent.CreateChooser(intent, "Send Email"), 12);
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
            finally
            {
                // Runs after success or failure. workbook stays null when the data check skipped
                // the export.
                workbook?.Close();
            }
        }
        /// <summary>
        /// After the base class handles the chosen store, the summary is fetched and redrawn for
        /// it.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            SummaryProgressing(true);
        }
    }
}
