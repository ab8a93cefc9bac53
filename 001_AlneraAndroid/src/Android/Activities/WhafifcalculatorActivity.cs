/*
 * An Android screen for what-if sales calculations: the user enters traffic, conversion rate and
 * purchase values, and the screen shows traffic × rate% × purchase with a currency sign. OnCreate
 * inflates the layout, wires the click handlers and starts LoadDetails, which fetches the measure
 * images, labels and currency sign from the service. CurrentTabName records whether the today or
 * yesterday tab is active. todayCommand resets the inputs to zero, while yesterdayCommand fills
 * them from yesterday's status, and OnResume and LoadStoreDetails re-apply whichever tab is
 * active. Each value button opens a dialog through ShowAlert, whose Ok handler validates and
 * normalizes the text, stores it as the button's Text and calls Calculate, which reads all three
 * button texts back through GetValue.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using ALNERA.Android.Common;
using ALNERA.Services;
using System;
using System.Globalization;
using Android.Widget;
using Android.Views;
using System.Linq;
using Android.Views.InputMethods;
using Android.Content;
using Android.Graphics;

namespace ALNERA.Android.Activities
{
    /// <summary>
    /// User will be able to do what if calculation
    /// </summary>
    [Activity(Label = "WhafifcalculatorActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WhafifcalculatorActivity : ALNERACompatActivity
    {

        #region Variables

        /// <summary>
        /// Obtained in OnCreate; ShowAlert uses it to show the soft keyboard and HandleEditorAction
        /// uses it to hide it.
        /// </summary>
        InputMethodManager inputMethodManager = null;
        IUIService service;
        /// <summary>
        /// The three edtValue buttons are the only place the entered values are kept: Calculate
        /// parses their Text, so anything written to a button label becomes an input to the total.
        /// </summary>
        Button yesterday, edtValue1, edtValue2, edtValue3, today;
        /// <summary>
        /// Filled with measure names by LoadDetails and reused as the titles of the entry dialogs.
        /// </summary>
        TextView tv1, tv2, tv3;
        TextView topTv1 = null;
        TextView storeTv = null;
        TextView locationFooterValue = null;
        TextView dayFooterValue = null;
        TextView locationFooterHeader = null;
        TextView dayFooterHeader = null;
        ImageView topImgView = null;
        ImageView imageView1 = null;
        ImageView imageView2 = null;
        ImageView imageView3 = null;
        /// <summary>
        /// Starts as TODAY_ACTIVITES in OnCreate and changes on tab clicks; every branch on it
        /// treats any value other than TODAY_ACTIVITES as the yesterday tab.
        /// </summary>
        ALNERAService.EnumResourceLabels CurrentTabName
        {
            get;
            set;
        }
        /// <summary>
        /// Stays empty until LoadDetails sees measure id 27, so totals shown before then carry no
        /// sign.
        /// </summary>
        string CurrencySign = string.Empty;
        /// <summary>
        /// Replaced by a fresh service result on every yesterdayCommand call.
        /// </summary>
        StatusDetails statusDetails = null;
        string SelectedTextboxTag = string.Empty;

        #endregion

        #region Override methods

        /// <summary>
        /// Shown only when the user's filter data has ShowFilter set; otherwise it takes no space.
        /// </summary>
        Button popupButton = null;

        IAlertService alertService = null;

        /// <summary>
        /// On first launch this runs after OnCreate, so todayCommand overwrites the "0" defaults
        /// with "0", "0.0" and "0.00".
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (CurrentTabName == ALNERAService.EnumResourceLabels.TODAY_ACTIVITES)
            {
                todayCommand();
            }
            else
            {
                yesterdayCommand();
            }
        }
        /// <summary>
        /// While create activity load all controls and handle events
        /// by making api call
        /// this event overrride called when activity get called
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                alertService = new AlertService();
                Window.AddFlags(WindowManagerFlags.Fullscreen |
                                WindowManagerFlags.TurnScreenOn);
                base.OnCreate(savedInstanceState);
                service = new UIService();
                inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                // The today tab is the default, which decides what OnResume does on first start.
                CurrentTabName = ALNERAService.EnumResourceLabels.TODAY_ACTIVITES;
                // There is no SetContentView here, so base.OnCreate must already have set a layout
                // containing body_content; the calculator layout is inflated into that frame.
                FrameLayout frmLayout = (FrameLayout)FindViewById(Resource.Id.body_content);
                LayoutInflater.Inflate(Resource.Layout.WhatifCalculator, frmLayout);
                popupButton = FindViewById<Button>(Resource.Id.popup_button);
                popupButton.Visibility = AppSession.User.FilterData.ShowFilter ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
                // Buttons for yesterday and today activities
                yesterday = FindViewById<Button>(Resource.Id.yesterday);
                today = FindViewById<Button>(Resource.Id.today);

                // buttons
                edtValue1 = FindViewById<Button>(Resource.Id.edtValue1);
                edtValue2 = FindViewById<Button>(Resource.Id.edtValue2);
                edtValue3 = FindViewById<Button>(Resource.Id.edtValue3);
                topImgView = FindViewById<ImageView>(Resource.Id.topImgView);
                imageView1 = FindViewById<ImageView>(Resource.Id.imageView1);
                imageView2 = FindViewById<ImageView>(Resource.Id.imageView2);
                imageView3 = FindViewById<ImageView>(Resource.Id.imageView3);
                // textviews
                topTv1 = FindViewById<TextView>(Resource.Id.topTv1);
                tv1 = FindViewById<TextView>(Resource.Id.tv1);
                tv2 = FindViewById<TextView>(Resource.Id.tv2);
                tv3 = FindViewById<TextView>(Resource.Id.tv3);
                storeTv = FindViewById<TextView>(Resource.Id.storeTv);

                // footer text
                locationFooterValue = FindViewById<TextView>(Resource.Id.locationFooterValue);
                dayFooterValue = FindViewById<TextView>(Resource.Id.dayFooterValue);
                locationFooterHeader = FindViewById<TextView>(Resource.Id.locationFooterHeader);
                dayFooterHeader = FindViewById<TextView>(Resource.Id.dayFooterHeader);
                // The footer headers get localized labels with a colon suffix, and the values are
                // filled in later by LoadDetails and the tab commands.
                locationFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.STORE.ToString()) + " : ";
                dayFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.REPORTDATE.ToString()) + "  : ";
                // set default values
                edtValue1.Text = "0";
                edtValue2.Text = "0";
                edtValue3.Text = "0";
                // load the header popup data
                LoadFilterControlDetails(this);
                // events handling
                yesterday.Click += delegate
                {
                    CurrentTabName = ALNERAService.EnumResourceLabels.YESTERDAY_ACTIVITES;
                    yesterdayCommand();
                };
                today.Click += delegate
               {
                   CurrentTabName = ALNERAService.EnumResourceLabels.TODAY_ACTIVITES;
                   todayCommand();
               };

                // Each value button builds a fresh EditText tagged 1, 2 or 3. ShowAlert uses the
                // tag to pick the decimal filter, and the Ok handler uses tag 2 for the 0–100
                // limit; the dialog title is the matching measure label.
                edtValue1.Click += delegate (object sender, System.EventArgs e)
                {
                    EditText edt = new EditText(this);
                    edt.Tag = 1;
                    ShowAlert((Button)sender, edt, tv1.Text);

                };
                edtValue2.Click += delegate (object sender, System.EventArgs e)
                {
                    EditText edt = new EditText(this);
                    edt.Tag = 2;
                    ShowAlert((Button)sender, edt, tv2.Text);
                };
                edtValue3.Click += delegate (object sender, System.EventArgs e)
                {
                    EditText edt = new EditText(this);
                    edt.Tag = 3;
                    ShowAlert((Button)sender, edt, tv3.Text);
                };
                // LoadDetails is async void, so OnCreate returns without waiting and the images
                // and labels may appear after OnResume has run.
                LoadDetails();
            }
            catch (Exception ex)
            {
                // Any exception during setup shows its message and skips the remaining wiring
                // steps.
                alertService.ShowAlert(ex.Message, this);
            }
        }

        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }
        /// <summary>
        /// Show the alert view based on the edittext clicked and make calculation
        /// based on condition
        /// </summary>
        /// <param name="btn">Button object</param>
        /// <param name="input">EditText object</param>
        /// <param name="title">string Title</param>
        private void ShowAlert(Button btn, EditText input, string title)
        {
            // The dialog wraps the given EditText; on Ok the cleaned text is copied into the
            // button that opened it, and Calculate runs again.
            global::Android.App.AlertDialog.Builder ad = new global::Android.App.AlertDialog.Builder(this);
            ad.SetTitle(title);
            try
            {
                // Sets a numeric keyboard that allows a decimal point.
                input.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
                input.EditorAction += HandleEditorAction;
                input.SetSingleLine();
                // The tag selects the filters: every field is capped at 7 characters and gets a
                // DecimalDigitsInputFilter built with 0, 1 or 2 for tags 1, 2 and 3.
                if (input.Tag.ToString() == "1")
                {
                    inputMethodManager.ShowSoftInput(input, ShowFlags.Implicit);
                    input.SetFilters(new global::Android.Text.IInputFilter[]{
                          new global::Android.Text.InputFilterLengthFilter(7),
                        new DecimalDigitsInputFilter(0)

                });
                }
                else if (input.Tag.ToString() == "2")
                {
                    inputMethodManager.ShowSoftInput(input, ShowFlags.Implicit);
                    input.SetFilters(new global::Android.Text.IInputFilter[]{
                          new global::Android.Text.InputFilterLengthFilter(7),
                        new DecimalDigitsInputFilter(1)

                });
                }
                else if (input.Tag.ToString() == "3")
                {
                    inputMethodManager.ShowSoftInput(input, ShowFlags.Implicit);
                    input.SetFilters(new global::Android.Text.IInputFilter[]{
                          new global::Android.Text.InputFilterLengthFilter(7),
                        new DecimalDigitsInputFilter(2)

                });
                }
                ad.SetMessage(service.GetResourceValue(ALNERAService.EnumResourceLabels.PLEASEENTERAVALUE.ToString()));
                ad.SetView(input);
                ad.SetCancelable(true);
                input.EditorAction += HandleEditorAction;
                ad.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    // code for validation.
                    try
                    {
                        bool isValid = true;
                        // All counts are taken on the trimmed text, so surrounding spaces do not
                        // affect validation.
                        int textLength = input.Text.Trim().Length;
                        char commaChar = ',';
                        int commaCharacters = GetNumberOfOccurances(input.Text.ToLower().Trim(), commaChar);
                        char dotChar = '.';
                        int dotCharacters = GetNumberOfOccurances(input.Text.ToLower().Trim(), dotChar);
                        char dashChar = '-';
                        int dashCharacters = GetNumberOfOccurances(input.Text.ToLower().Trim(), dashChar);
                        // More than one comma, more than one dot, or a mix of the two is rejected;
                        // for example "1,5.2" and "1..2" both fail.
                        if (commaCharacters > 1)
                        {
                            isValid = false;
                        }
                        else if (dotCharacters > 1)
                        {
                            isValid = false;
                        }
                        else if (commaCharacters > 0 && dotCharacters > 0)
                        {
                            isValid = false;
                        }
                        // A single character that is only a separator or a dash is rejected, for
                        // example "." or ",".
                        if (textLength == 1)
                        {
                            if (commaCharacters > 0 || dotCharacters > 0 || dashCharacters > 0)
                            {
                                isValid = false;
                            }
                        }
                        // Any dash makes the entry invalid, so negative values are never accepted.
                        if (dashCharacters > 0)
                        {
                            isValid = false;
                        }
                        // Normalization runs before the validity check and rewrites input.Text. A
                        // trailing separator is removed, any comma becomes a dot, and a leading
                        // dot gets a zero: "12," becomes "12", and ",5" becomes ".5" and then
                        // "0.5".
                        if (textLength > 1)
                        {
                            string lastChar = input.Text.Trim().Substring(textLength - 1, 1);
                            if (lastChar == ",")
                            {
                                input.Text = input.Text.Trim().Replace(",", "");

                            }
                            else if (lastChar == ".")
                            {
                                input.Text = input.Text.Trim().Replace(".", "");
                            }
                            // Converting the comma to a dot lets the invariant-culture parses
                            // below and in GetValue read it as a decimal point rather than a
                            // thousands separator.
                            input.Text = input.Text.Trim().Replace(",", ".");
                            string firstChar = input.Text.Trim().Substring(0, 1);
                            if (firstChar == ".")
                            {
                                input.Text = "0" + input.Text.Trim();
                            }
                        }
                        // On invalid input the alert is shown, the button keeps its old value and
                        // the total is not recalculated.
                        if (!isValid)
                        {
                            alertService.ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.INVALIDVALUE.ToString()), this);
                            return;
                        }
                    }
                    catch
                    {
                        alertService.ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.INVALIDVALUE.ToString()), this);
                        return;
                    }
                    // Any accepted entry clears storeTv, which yesterdayCommand had made visible.
                    storeTv.Text = string.Empty;
                    if (!string.IsNullOrEmpty(input.Text))
                    {
                        // Only the conversion rate field is range-checked: 150 shows the 0–100
                        // message and sets the button to "0", while 100 is accepted.
                        if (input.Tag.ToString() == "2")// if it is conversion rate between 0 - 100 only allowed
                        {
                            double d = Convert.ToDouble(input.Text, CultureInfo.InvariantCulture);
                            if (d > 100)
                            {
                                AlertService ser = new AlertService();
                                ser.ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.ENTERBETWEEN0_100.ToString()), this);
                                btn.Text = "0";
                            }
                            else
                            {
                                btn.Text = input.Text.Trim();
                            }
                        }
                        else
                        {
                            btn.Text = input.Text.Trim();
                        }
                        Calculate();
                    }
                    else
                    {
                        // An empty entry counts as zero, and the total is still recomputed.
                        btn.Text = "0";
                        Calculate();
                    }
                });
                // Cancel leaves the button's previous value and the total unchanged.
                ad.SetNegativeButton("Cancel", (senderAlert, args) =>
                {
                });
                ad.Show();
            }
            catch
            {
                // Shown if building or showing the dialog throws.
                alertService.ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.INVALIDVALUE.ToString()), this);
            }
        }

        private void EditTextListener(TextView.IOnEditorActionListener obj)
        {
        }
        /// <summary>
        /// Handle the done action for active edit control by hiding keyboard
        /// </summary>
        /// <param name="sender">Edit text object</param>
        /// <param name="e">action handling event</param>
        private void HandleEditorAction(object sender, global::Android.Widget.TextView.EditorActionEventArgs e)
        {
            try
            {
                e.Handled = false;
                if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next)
                {
                    EditText send = (EditText)sender;
                    send.Text = send.Text.Trim();
                    inputMethodManager.HideSoftInputFromWindow(send.WindowToken, 0);
                    send.ClearFocus();
                    e.Handled = true;
                }
            }
            catch { }
        }
        /// <summary>
        /// Load the details coming from alnera service
        /// </summary>
        private async void LoadDetails()
        {
            try
            {
                WhatIfImageDetails imgDetails = new WhatIfImageDetails();
                imgDetails = service.GetWhatIfImages(AppSession.User);
                // When ValidateObject rejects the result, the method stops before any label or
                // footer is set.
                if (!service.ValidateObject(imgDetails, this))
                {
                    return;
                }
                // A missing image list also stops here, leaving the tab captions and the location
                // footer unset.
                if (imgDetails.Images == null)
                {
                    return;
                }
                today.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.TODAY.ToString());
                yesterday.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.YESTERDAY.ToString());
                foreach (WhatIfImageModel item in imgDetails.Images)
                {
                    // Measure ids 1–3 fill the three input slots with an image and a label. Id 27
                    // carries the currency sign instead of an image. Any other id downloads into
                    // topImgView, so with several such ids the last one shown wins.
                    switch (item.MeasureId)
                    {
                        case 1:
                            await DownloadManager.FromUrlImage(item.ImageUrl, imageView1);
                            tv1.Text = item.MeasureName;
                            break;
                        case 2:
                            await DownloadManager.FromUrlImage(item.ImageUrl, imageView2);


                            tv2.Text = item.MeasureName;
                            break;
                        case 3:
                            await DownloadManager.FromUrlImage(item.ImageUrl, imageView3);
                            tv3.Text = item.MeasureName;
                            break;
                        case 27:
                            CurrencySign = item.MeasureName;
                            // The total is reset to zero with the new sign, discarding any value
                            // computed before the sign arrived.
                            topTv1.Text = CurrencySign + " 0.00";
                            break;
                        default:
                            await DownloadManager.FromUrlImage(item.ImageUrl, topImgView);
                            break;
                    }
                }
                // footer data

                PreferenceName preferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                string location = preferenceName != null ? preferenceName.Name : string.Empty;
                locationFooterValue.Text = location;
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }
        /// <summary>
        /// Do the calculation for what if button
        /// </summary>
        private void Calculate()
        {
            // ( (traffic) X ( Conversion Rate %) X (Purchases) )

            try
            {
                // If any text fails to parse, the method returns and the previously displayed
                // total remains.
                double traffic = 0, conversionRate = 0, purchase = 0;
                if (GetValue(edtValue1.Text, ref traffic) == false)
                {
                    return;
                }
                if (GetValue(edtValue2.Text, ref conversionRate) == false)
                {
                    return;
                }
                if (GetValue(edtValue3.Text, ref purchase) == false)
                {
                    return;
                }
                double sales = 0;
                // calculation based count value generated converted into double values
                sales = traffic * (conversionRate / 100) * purchase;
                // round of two digits after decimal point
                sales = Math.Round(sales, 2);
                // display the value into textview with currency sign
                topTv1.Text = CurrencySign + " " + string.Format("{0:0.00}", sales);
            }
            catch
            {
            }
        }
        /// <summary>
        /// convert text into double if parese failed return false
        /// </summary>
        /// <param name="text">string value</param>
        /// <param name="returnValue">double value</param>
        /// <returns>true /false</returns>
        private bool GetValue(string text, ref double returnValue)
        {
            bool isSucceed = false;
            try
            {
                string val = text.Trim();
                if (val == string.Empty)
                {
                    val = "0";
                }
                if (val == ",")
                {
                    val = "0";
                }
                if (double.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out returnValue))
                {
                    isSucceed = true;
                }
                return isSucceed;
            }
            catch
            {
                return isSucceed;
            }
        }
        /// <summary>
        /// Counts exact character matches and returns 0 for an empty string; a null string throws,
        /// which the caller's try block handles.
        /// </summary>
        public int GetNumberOfOccurances(string s, char t)
        {
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == t)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Yesterday event handle check local variables are null then make api call
        /// set these values to controls
        /// </summary>
        private void yesterdayCommand()
        {
            try
            {
                statusDetails = service.GetYesterdaysStatusWIC(AppSession.User, AppSession.User.StoreId);
                if (statusDetails.StatusList != null)
                {
                    // Set the yesterday's business date into the footer
                    dayFooterValue.Text = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
                    storeTv.Visibility = global::Android.Views.ViewStates.Visible;
                    foreach (StatusModel item in statusDetails.StatusList)
                    {
                        switch (item.measureid)
                        {
                            case 1:
                                edtValue1.Text = item.measurevalue;
                                break;
                            case 2:
                                // The conversion rate arrives with a percent sign, for example
                                // "2.5%", which is stripped so that GetValue can parse it.
                                edtValue2.Text = item.measurevalue.Replace("%", "");
                                break;
                            case 3:
                                edtValue3.Text = item.measurevalue;
                                break;
                        }
                    }
                    Calculate();
                }
            }
            catch { }
        }
        /// <summary>
        /// Today button clicekd
        /// </summary>
        private void todayCommand()
        {
            try
            {
                // Set default values for edit texts
                edtValue1.Text = "0";
                edtValue2.Text = "0.0";
                edtValue3.Text = "0.00";
                topTv1.Text = CurrencySign + " 0.00";

                // Set system date into the footer
                dayFooterValue.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            }
            catch { }
        }

        /// <summary>
        /// After the base handles a store change, labels and images are reloaded without waiting,
        /// and the active tab is re-applied, so yesterday's figures are fetched again for the new
        /// store.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            LoadDetails();

            if (CurrentTabName == ALNERAService.EnumResourceLabels.TODAY_ACTIVITES)
            {
                todayCommand();
            }
            else
            {
                yesterdayCommand();
            }
        }

        #endregion
    }
}
