/*
 * Screen for adding one diary entry for the session user's store: a date, an optional from/to time
 * span, a category, a comment of that category and a free-text note. OnResume fetches the
 * categories on a background thread and builds the category adapter on the UI thread. Confirming a
 * category in the shared picker list with Done fetches that category's comments and builds the
 * comment adapter. The category and comment labels also hold state, since their select placeholder
 * means nothing is chosen yet. AddCommand validates the form, saves it through the UI service and
 * resets the fields on success.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using EventHandler = System.EventHandler;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "AddDiaryActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden)]
    public class AddDiaryActivity : ALNERACompatActivity
    {
        /// <summary>
        /// Shows error and validation messages; created in OnCreate before any handler can run.
        /// </summary>
        private IAlertService alertService;

        /// <summary>
        /// Supplies localized labels and does the diary fetches and the save; it is assigned before
        /// DeclareControls, which reads labels through it.
        /// </summary>
        private IUIService service;

        /// <summary>
        /// Filled by the background fetch in AddDiaryProgressing and turned into the category
        /// adapter by LoadCategories.
        /// </summary>
        private CategoryDetails diaryCategories;

        /// <summary>
        /// Comments of the category last confirmed in the picker, replaced on every new category
        /// choice.
        /// </summary>
        private CommentDetails diaryComments;

        /// <summary>
        /// Tells the picker's Done handler which list is showing: true after SelectCategory, false
        /// after SelectComment.
        /// </summary>
        bool isCategoryButtonTapped;

        /// <summary>
        /// Rows last tapped in each picker. categoryIndex survives the category reload on every
        /// resume, so the rebuilt adapter keeps the same row marked; commentIndex goes back to 0
        /// whenever comments are reloaded.
        /// </summary>
        int categoryIndex, commentIndex;
        /// <summary>
        /// One list serves both pickers; SelectCategory and SelectComment swap its adapter.
        /// </summary>
        RecyclerView mPickerRecyclerView;

        /// <summary>
        /// Overlay holding the picker list and its Done and Cancel buttons, shown by the category
        /// or comment row and hidden by either button.
        /// </summary>
        private LinearLayout pickerContainerView;

        private LinearLayout commentLayout;

        private LinearLayout categoryLayout;

        private Button pickerDone;

        private Button pickerCancel;

        private Button addButton;

        private Button filterButton;

        private TextView categoryTv;

        private TextView commentTv;

        private TextView storeTv;

        private TextView dateSelectionButton;

        private TextView dayFooterValue;

        private TextView locationFooterValue;

        private TextView locationFooterHeader;

        private TextView dayFooterHeader;

        private EditText fromTime;

        private EditText toTime;

        private EditText addText;

        /// <summary>
        /// Null until a category has been confirmed and its comments loaded; the comment row's
        /// click handler and ValidateInput both depend on that.
        /// </summary>
        private CommentAdapter commentAdapter;

        private CategorayAdapter categorayAdapter;

        private TextView dateNameTV;

        private TextView fromTimeNameTv;

        private TextView toTimeNameTv;

        private TextView categoryNameTv;

        private TextView commentNameTv;

        private TextView addNoteTV;

        private ScrollView scrollView;

        /// <summary>
        /// Runs after OnCreate and again on every return to the screen, so the categories are
        /// fetched again each time.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AddDiaryProgressing();
        }

        /// <summary>
        /// Shows a spinner and fetches the categories off the UI thread so the call does not block
        /// the screen, then builds the adapter back on the UI thread. The dialog is dismissed
        /// whether LoadCategories succeeds or throws.
        /// </summary>
        void AddDiaryProgressing()
        {
            var progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                diaryCategories = service.GetDiaryCategories(AppSession.User);
                RunOnUiThread(() =>
                {
                    try
                    {
                        LoadCategories();

                        progressDialog.Dismiss();
                    }
                    catch (Exception ex)
                    {
                        progressDialog.Dismiss();
                    }

                });
            })).Start();
        }

        /// <summary>
        /// Both services are created before DeclareControls because it reads resource labels
        /// through service. All view lookups and handler wiring sit in one try, so a failure shows
        /// its message in an alert.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);
            base.OnCreate(savedInstanceState);

            FrameLayout mainContent = (FrameLayout)FindViewById(Resource.Id.content_frame);
            LayoutInflater.Inflate(Resource.Layout.LayoutAddDiary, mainContent);

            alertService = new AlertService();

            service = new UIService();
            SetupDrawerContent();
            LoadFilterControlDetails(this);

            try
            {
                DeclareControls();
                scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
                scrollView.FullScroll(FocusSearchDirection.Up);
                // A null transformation method shows the picker button captions exactly as set
                // rather than transformed by the theme.
                this.pickerCancel.TransformationMethod = null;
                this.pickerDone.TransformationMethod = null;
                // 0 fills the from time, 1 the to time.
                this.fromTime.Click += (sender, e) =>
                {
                    timePickerPrescent(0);
                };

                this.toTime.Click += (sender, e) =>
                {
                    timePickerPrescent(1);
                };

                // Comments exist only after a category has been confirmed, so without the adapter
                // the user is asked to pick a category first.
                this.commentLayout.Click += (sender, e) =>
                {
                    if (commentAdapter != null)
                    {
                        pickerContainerView.Visibility = ViewStates.Visible;
                        SelectComment();
                    }
                    else
                    {
                        alertService.ShowAlert("Select Category", this);
                    }

                };

                this.categoryLayout.Click += (sender, e) =>
                {
                    pickerContainerView.Visibility = ViewStates.Visible;
                    SelectCategory();
                };

                this.pickerCancel.Click += (sender, e) =>
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                // Applies the row tapped in whichever list is showing. A category sets its label
                // and reloads comments, which also clears any chosen comment; a comment only sets
                // its label.
                this.pickerDone.Click += (sender, e) =>
                {

                    try
                    {
                        pickerContainerView.Visibility = ViewStates.Gone;
                        if (isCategoryButtonTapped)
                        {
                            if (categorayAdapter != null && categorayAdapter.SelectedItem != null)
                            {
                                categoryTv.Text = categorayAdapter.SelectedItem.CategoryName;
                                // A false result ends the handler; the comment label and comment
                                // state were already reset inside LoadComments.
                                if (!LoadComments(categorayAdapter.SelectedItem.CategoryId))
                                {
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (commentAdapter != null && commentAdapter.SelectedItem != null)
                            {
                                commentTv.Text = commentAdapter.SelectedItem.CommentName;

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        alertService.ShowAlert(ex.Message, this);
                    }
                };

                this.addButton.Click += (sender, e) =>
                {
                    AddCommand();
                };
                LoadResourceLabels();

            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Looks up every view and sets the fixed captions; the footer headers get a trailing
        /// colon, as in the store label followed by " : ". The filter button is shown only when the
        /// user's filter data asks for it.
        /// </summary>
        void DeclareControls()
        {
            this.mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.mpickerList);
            this.pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
            this.commentLayout = FindViewById<LinearLayout>(Resource.Id.commentLayout);
            this.categoryLayout = FindViewById<LinearLayout>(Resource.Id.categoryLayout);

            this.pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
            this.pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);
            this.dateSelectionButton = FindViewById<TextView>(Resource.Id.dateSelectionButton);

            this.addButton = FindViewById<Button>(Resource.Id.addButton);
            this.categoryTv = FindViewById<TextView>(Resource.Id.categoryTv);
            this.commentTv = FindViewById<TextView>(Resource.Id.commentTv);
            this.storeTv = FindViewById<TextView>(Resource.Id.storeTv);
            this.dateNameTV = FindViewById<TextView>(Resource.Id.dateNameTv);
            this.fromTimeNameTv = FindViewById<TextView>(Resource.Id.fromTimeNameTv);
            this.toTimeNameTv = FindViewById<TextView>(Resource.Id.toTimeNameTv);
            this.categoryNameTv = FindViewById<TextView>(Resource.Id.categoryNameTv);
            this.commentNameTv = FindViewById<TextView>(Resource.Id.commentNameTv);
            this.addNoteTV = FindViewById<TextView>(Resource.Id.addNoteTV);
            this.locationFooterValue = FindViewById<TextView>(Resource.Id.locationFooterValue);
            this.dayFooterValue = FindViewById<TextView>(Resource.Id.dayFooterValue);
            this.locationFooterHeader = FindViewById<TextView>(Resource.Id.locationFooterHeader);
            this.dayFooterHeader = FindViewById<TextView>(Resource.Id.dayFooterHeader);


            this.locationFooterHeader.Text = "" + this.service.GetResourceValue(ALNERAService.EnumResourceLabels.Header_Store.ToString()) + " : ";
            this.dayFooterHeader.Text = "" + this.service.GetResourceValue(ALNERAService.EnumResourceLabels.Traffic_Title4.ToString()) + "  : ";
            this.categoryNameTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category.ToString());
            this.commentNameTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Comment.ToString());


            this.fromTime = FindViewById<EditText>(Resource.Id.fromTime);
            this.toTime = FindViewById<EditText>(Resource.Id.toTime);
            this.addText = FindViewById<EditText>(Resource.Id.addText);

            this.filterButton = FindViewById<Button>(Resource.Id.filterButton);
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }

        /// <summary>
        /// Opens a time picker and writes the picked time as 24-hour HH:mm text, e.g. 14:05; index
        /// 0 targets the from field and any other value the to field. This text is what
        /// ValidateInput parses and AddCommand sends.
        /// </summary>
        private void timePickerPrescent(int index)
        {
            if (index == 0)
            {
                var timer = Timer.NewInstance(time =>
                {
                    fromTime.Text = new DateTime(time.Ticks).ToString("HH:mm");
                });
                timer.Show(FragmentManager, Timer.TAG);
            }
            else
            {
                var timer = Timer.NewInstance(time =>
                {
                    toTime.Text = new DateTime(time.Ticks).ToString("HH:mm");
                });
                timer.Show(FragmentManager, Timer.TAG);
            }
        }
        /// <summary>
        /// Raised by the comment adapter on a row tap: records the row and redraws the list so the
        /// mark moves. Nothing is applied to the form until Done is pressed.
        /// </summary>
        void OnItemCommentClick(object sender, int position)
        {
            commentIndex = position;
            commentAdapter.LastSelectedIndex = position;
            commentAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Same as the comment handler, for the category list; the stored index is reused when
        /// categories are reloaded.
        /// </summary>
        void OnItemCategroyClick(object sender, int position)
        {
            categoryIndex = position;
            categorayAdapter.LastSelectedIndex = position;
            categorayAdapter.NotifyDataSetChanged();
           
        }

        /// <summary>
        /// Resets the form for a fresh entry: store and day footers, empty times and note, an entry
        /// date of yesterday in dd-MMM-yyyy form, and the localized captions.
        /// </summary>
        void LoadResourceLabels()
        {
            LoadDiaryDetails();
            fromTime.Text = string.Empty;
            toTime.Text = string.Empty;
            addText.Text = string.Empty;
            this.dateSelectionButton.Text = DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy");
            this.dateNameTV.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_Date.ToString());
            this.fromTimeNameTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_FromTIme.ToString());
            this.toTimeNameTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_ToTime.ToString());
            // The FIX_Category_Select assignments below replace these two values.
            this.categoryTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category.ToString());
            this.commentTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Comment.ToString());
            this.addNoteTV.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_NoteButton.ToString());
            this.addText.Hint = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_NoteButton.ToString());
            this.addButton.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_Add.ToString());
            // Category and comment share this placeholder, so comparing either label with it tells
            // ValidateInput whether a choice was made.
            this.categoryTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString());
            this.commentTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString());
            // Drops focus and hides the cursor so the note field does not look active when the
            // screen opens.
            this.addText.ClearFocus();
            this.addText.SetCursorVisible(false);
        }

        /// <summary>
        /// Validates the form, builds the entry from the on-screen values and saves it. Blank from
        /// and to times mean the whole day, so they become 00:00 and 23:59 before validation runs.
        /// </summary>
        private void AddCommand()
        {
            string validMessage = string.Empty;
            try
            {
                if (fromTime.Text.Trim() == string.Empty && toTime.Text.Trim() == string.Empty)
                {
                    fromTime.Text = "00:00";
                    toTime.Text = "23:59";
                }
                if (!this.ValidateInput(out validMessage))
                {
                    alertService.ShowAlert(validMessage, this);
                }
                else
                {
                    DiaryDetails diaryDetails = new DiaryDetails();
                    diaryDetails.EntryDate = this.dateSelectionButton.Text;
                    diaryDetails.FromTicks = this.fromTime.Text;
                    diaryDetails.ToTicks = this.toTime.Text;
                    diaryDetails.EntryHierarchyID = AppSession.User.StoreId;
                    // ValidateInput has already returned false when the comment adapter or its
                    // selected item is null, so this line is reached only with both set.
                    diaryDetails.EntryCommentId = this.commentAdapter.SelectedItem.CommentId;
                    diaryDetails.EntryNotes = this.addText.Text;
                    diaryDetails.UserName = AppSession.User.UserName;
                    // The save returns a DiaryDetails that ValidateObject checks before the
                    // success message is shown.
                    diaryDetails = this.service.SaveDiaryNotes(AppSession.User, diaryDetails);
                    if (this.service.ValidateObject(diaryDetails, this))
                    {
                        alertService.ShowAlertWithoutHeader(this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_DiaryAdded.ToString()), this);
                        // After a save the date stays and both labels return to the placeholder.
                        // The adapters keep their selections, but ValidateInput checks the labels
                        // first, so the next add is rejected until a category and a comment are
                        // confirmed again through Done.
                        this.fromTime.Text = string.Empty;
                        this.toTime.Text = string.Empty;
                        this.categoryTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString());
                        this.commentTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString());
                        this.addText.Text = string.Empty;
                    }
                }                
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Returns false with the text to show in ErrorMessage. It starts as the generic
        /// fill-all-fields message, which is the one shown when the label or adapter checks fail.
        /// Checks run in this order: time pairing, time order, labels, adapters, then the note.
        /// </summary>
        private bool ValidateInput(out string ErrorMessage)
        {
            bool validStatus = true;
            ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_Diary_Enter_AllFields.ToString());
            // Only one time given: rejected with the from-time message, whichever side is blank.
            if (fromTime.Text.Trim() == string.Empty && toTime.Text.Trim() != string.Empty)
            {
                ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_Diary_FromTime_Mandatory.ToString());
                return false;
            }
            if (fromTime.Text.Trim() != string.Empty && toTime.Text.Trim() == string.Empty)
            {
                ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_Diary_FromTime_Mandatory.ToString());
                return false;
            }
            if (fromTime.Text.Trim() != string.Empty && toTime.Text.Trim() != string.Empty)
            {
                try
                {
                    // Both values parse to today's date with that clock time, so "09:00" to
                    // "08:30" fails while equal times pass; text that does not parse lands in the
                    // catch with the same message.
                    if (DateTime.Parse(fromTime.Text.Trim()) > DateTime.Parse(toTime.Text.Trim()))
                    {
                        ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_Diary_Enter_Time_difference.ToString());
                        return false;
                    }
                }
                catch
                {
                    ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_Diary_Enter_Time_difference.ToString());
                    return false;
                }
            }
            if (categoryTv.Text == this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString()))
            {
                return false;
            }
            if (commentTv.Text == this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString()))
            {
                return false;
            }
            if (this.categorayAdapter == null || this.categorayAdapter.SelectedItem == null)
            {
                return false;
            }
            if (this.commentAdapter == null || this.commentAdapter.SelectedItem == null)
            {
                return false;
            }  
            // A non-empty note is escaped and then must parse as a single text node, so markup
            // such as "<b>hi</b>" is rejected.
            if (this.addText.Text.Trim() != string.Empty)
            {
                string formatted = ConvertXHTMLEntities(addText.Text);
                var xhtml = ContainsXHTML(formatted);
                if (xhtml)
                {
                    ErrorMessage = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.DA_InvalidNote.ToString());
                    return false;
                }
            }            
            return validStatus;
        }

       
        /// <summary>
        /// Points the shared list at the category adapter and sets the flag that Done reads. If
        /// categories have not loaded yet the adapter is null, the NotifyDataSetChanged call
        /// throws, and the empty catch leaves the list empty.
        /// </summary>
        void SelectCategory()
        {
            try
            {
                isCategoryButtonTapped = true;
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                mPickerRecyclerView.SetAdapter(categorayAdapter);
                categorayAdapter.NotifyDataSetChanged();

            }
            catch
            {
            }
        }

        /// <summary>
        /// Points the shared list at the comment adapter; the comment row calls this only once that
        /// adapter exists.
        /// </summary>
        void SelectComment()
        {
            try
            {

                isCategoryButtonTapped = false;
                mPickerRecyclerView.SetAdapter(commentAdapter);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds the category adapter only when ValidateObject accepts the fetched result, passing
        /// categoryIndex so the last tapped row stays marked; otherwise any earlier adapter stays
        /// in place.
        /// </summary>
        void LoadCategories()
        {
            try
            {
                if (service.ValidateObject(this.diaryCategories, this))
                {
                    categorayAdapter = new CategorayAdapter(diaryCategories.Categories, categoryIndex);
                    categorayAdapter.ItemClickCategory += OnItemCategroyClick;
                }
            }
            catch { }
        }

        /// <summary>
        /// Called on the UI thread from the Done handler and fetches the comments of categoryId
        /// synchronously. The new adapter starts at row 0. Returns the result's IsValid, or false
        /// if anything throws.
        /// </summary>
        bool LoadComments(int categoryId)
        {
            try
            {
                // a comment of the category picked before is no longer the one chosen
                commentAdapter = null;
                commentIndex = 0;
                this.commentTv.Text = this.service.GetResourceValue(ALNERAService.EnumResourceLabels.FIX_Category_Select.ToString());
                this.diaryComments = service.GetDiaryComments(AppSession.User, categoryId);
                if (service.ValidateObject(this.diaryComments, this))
                {
                    commentAdapter = new CommentAdapter(diaryComments.Comments, commentIndex);
                    commentAdapter.ItemClickComment += OnItemCommentClick;
                }
                return this.diaryComments.IsValid;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Escapes text so it can sit inside an XML element: an existing &amp;amp; is kept, other
        /// ampersands become &amp;amp;, and "&lt; " followed by a space becomes "&amp;lt; ". Trace:
        /// "a &amp; b &amp;amp; c" becomes "a &amp; b amp_token c", then "a &amp;amp; b amp_token
        /// c", then "a &amp;amp; b &amp;amp; c".
        /// </summary>
        private string ConvertXHTMLEntities(string input)
        {
            var output = input;
            output = output.Replace("&amp;", "amp_token");
            output = output.Replace("&", "&amp;");
            output = output.Replace("amp_token", "&amp;");
            output = output.Replace("< ", "&lt; ");
            return output;
        }

        /// <summary>
        /// Wraps the input in one element and parses it; plain text gives exactly one text node and
        /// returns false. More than one node, a non-text node, or a parse failure returns true:
        /// "x&lt;b&gt;y&lt;/b&gt;" has three descendants, and "a&lt;b" fails to parse.
        /// </summary>
        public bool ContainsXHTML(string input)
        {
            try
            {
                XElement element = XElement.Parse("<wrapper>" + input + "</wrapper>");
                return element.DescendantNodes().Count() != 1 || (element.DescendantNodes().First().NodeType != XmlNodeType.Text);
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Called when the store changes: refreshes the store and day footers and fetches the
        /// categories again.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            LoadDiaryDetails();
            this.AddDiaryProgressing();
        }

        /// <summary>
        /// Shows the preferred name with ShowOrder 1 as the store name, or empty text when there is
        /// none; the day footer shows yesterday, matching the default entry date.
        /// </summary>
        private void LoadDiaryDetails()
        {
            PreferenceName preferredName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
            string storeName = (preferredName != null ? preferredName.Name : string.Empty);
            storeTv.Text = storeName;
            locationFooterValue.Text = storeTv.Text;
            dayFooterValue.Text = DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy");

        }
    }
}
