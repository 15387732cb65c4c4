/*
 * Lets the user edit four connection values held in a parcelable object that arrives under the
 * "setting" extra, and hands that object back as the activity result. OnCreate loads the layout,
 * binds the views through SetFindView, wires the buttons through SetEvent, then fills the text
 * fields from the object. Save copies the fields back into the same object, parsing both ports as
 * integers, and finishes with Ok. Cancel finishes with Canceled. Rotation is handled in place, so
 * OnConfigurationChanged reloads the layout itself and carries the typed text across.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Util;

namespace AirScreen
{
  /// <summary>
  /// Listing Orientation and ScreenSize makes Android call OnConfigurationChanged on rotation
  /// instead of recreating the activity, so the setting field survives and OnCreate runs once.
  /// </summary>
  [Activity(Label = "AirScreen [Setting]", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Icon = "@drawable/AirScreen_Icon")]
  public class SettingActivity : Activity
  {
    private clsSettingData setting;

    private EditText txtHostAddress;
    private EditText txtHostPortNo;
    private EditText txtMulticastAddress;
    private EditText txtLocalPortNo;

    private Button btnSave;
    private Button btnCancel;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      // The layout is set before SetFindView runs, since FindViewById searches the current content
      // view.
      SetContentView(Resource.Layout.Setting);

      try
      {
        //画面方向指定
        // センサーに従う
        RequestedOrientation = ScreenOrientation.FullSensor;

        // If the extra is missing or of another type, setting is null and the field fill below
        // throws, leaving the fields empty; Save then fails and the screen stays open.
        setting = Intent.GetParcelableExtra("setting") as clsSettingData;

        // SetFindView must come first because SetEvent dereferences the button fields it assigns.
        SetFindView();
        SetEvent();

        txtHostAddress.Text = setting.HostAddress;
        txtHostPortNo.Text = setting.HostPortNo.ToString();
        txtMulticastAddress.Text = setting.MulticastAddress;
        txtLocalPortNo.Text = setting.LocalPortNo.ToString();
      }
      catch (Exception ex)
      {
        Log.Error("AirScreen", "onCreate Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace);
      }
      // This is outside the try, so the action bar is hidden even when filling the fields failed.
      ActionBar.Hide();
    }

    #region 画面制御

    /// <summary>
    /// Called after every layout load so that each view field refers to a view in the current
    /// layout.
    /// </summary>
    protected void SetFindView()
    {
      try
      {
        // 設定
        txtHostAddress = FindViewById<EditText>(Resource.Id.txtHostAddress);
        txtHostPortNo = FindViewById<EditText>(Resource.Id.txtHostPortNo);
        txtMulticastAddress = FindViewById<EditText>(Resource.Id.txtMulticastAddress);
        txtLocalPortNo = FindViewById<EditText>(Resource.Id.txtLocalPortNo);

        btnSave = FindViewById<Button>(Resource.Id.btnSave);
        btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
      }
      catch (Exception e)
      {
        Log.Error("AirScreen", "setFindView Error. ex:" + e.Message.ToString() + ", StackTrace:" + e.StackTrace);
      }
    }

    protected void SetEvent()
    {
      try
      {
        btnSave.Click += new EventHandler(Event_Click_Save);
        btnCancel.Click += new EventHandler(Event_Click_Cancel);

        // フォーカス移動
        btnCancel.Focusable = true;
        btnCancel.FocusableInTouchMode = true;
        btnCancel.RequestFocus();
      }
      catch (Exception e)
      {
        Log.Error("AirScreen", "SetEvent Error. ex:" + e.Message.ToString() + ", StackTrace:" + e.StackTrace);
      }
    }
    public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
    {
      try
      {
        base.OnConfigurationChanged(newConfig);

        // The typed text is saved to locals before the reload, because SetFindView then points the
        // fields at freshly inflated views holding only the layout defaults. These edits are not
        // written into setting until Save.
        String HostAddress = txtHostAddress.Text;
        String HostPortNo = txtHostPortNo.Text;
        String MulticastAddress = txtMulticastAddress.Text;
        String LocalPortNo = txtLocalPortNo.Text;

        // レイアウトセット
        SetContentView(Resource.Layout.Setting);

        SetFindView();
        // Handlers are attached again because the new buttons have none.
        SetEvent();

        txtHostAddress.Text = HostAddress;
        txtHostPortNo.Text = HostPortNo;
        txtMulticastAddress.Text = MulticastAddress;
        txtLocalPortNo.Text = LocalPortNo;
      }
      catch (Exception ex)
      {
        Log.Error("AirScreen", "OnConfigurationChanged Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace);
      }
    }

    #endregion 画面制御

    #region イベント

    void Event_Click_Save(object sender, EventArgs e)
    {
      try
      {
        setting.HostAddress = txtHostAddress.Text;
        // Int32.Parse throws on empty or non-numeric text, which skips SetResult and Finish: the
        // screen stays open with the entered text, and the next Save assigns every field again.
        setting.HostPortNo = Int32.Parse(txtHostPortNo.Text);
        setting.MulticastAddress = txtMulticastAddress.Text;
        setting.LocalPortNo = Int32.Parse(txtLocalPortNo.Text);

        // The same object received from the caller goes back under the same "setting" key.
        Intent resultIntent = new Intent();
        resultIntent.PutExtra("setting", setting);
        SetResult(Result.Ok, resultIntent);
        Finish();
      }
      catch (Exception ex)
      {
        // The toast appears only when a step above throws, mostly from the two port parses.
        Toast.MakeText(this, "Setting Data Error. Please Port No Check", ToastLength.Long).Show();
        Log.Error("AirScreen", "Event_Click_Save Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace);
      }
    }

    void Event_Click_Cancel(object sender, EventArgs e)
    {
      try
      {
        Intent resultIntent = new Intent();
        // Cancel returns the object with Canceled, which the caller does not apply, so the values
        // stay as they were even after a failed Save.
        resultIntent.PutExtra("setting", setting);
        SetResult(Result.Canceled, resultIntent);
      }
      catch (Exception ex)
      {
        Log.Error("AirScreen", "Event_Click_Cancel Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace);
      }
      finally
      {
        // Finish sits in finally, so the screen closes even if building the result throws.
        Finish();
      }
    }

    #endregion イベント



  }

}
