/*
 * Runs a license activation dialog in three steps when the button is clicked: it queries a web
 * service with the entered code, then, if the reply says the license is valid, saves a profile
 * through a hidden ProfileWinCtrl and uploads that file. On success it writes the upload reply
 * next to the executable as a license grant file and exits the application. Each step advances the
 * progress bar by its designer Step of 20. Each failure restores the controls and rewinds the bar.
 * The shared activated flag decides whether closing the dialog also ends the application.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.IO;
using BasicsWinCtrl;



namespace BasicsWinCtrl
{
    /*****************************************************************************************
     *                              ActivationCodeDialog class
     * ***************************************************************************************/
    public partial class ActivationCodeDialog : Form
    {
        /// <summary>
        /// Set only after the grant file is written; FormClosing reads it to decide whether closing
        /// ends the whole application.
        /// </summary>
        bool   activated = false;

        /// <summary>
        /// Both service addresses end in the code query parameter, and the entered code is appended
        /// to them as typed.
        /// </summary>
        string URLinfo = "https://activation.example/services/info.php?pCode=";
 	    string URLupload = "https://activation.example/services/upload.php?pCode=";    

    
	    public ActivationCodeDialog()
        {
            InitializeComponent();
            // Hooked here so that any way of closing an unactivated dialog exits the application.
            FormClosing += ActivationCodeDialog_FormClosing;           
        }
		
	    void activationButton_Click(object sender, EventArgs e)
	    {
		   //1. Check License in Cloud

             string InputLicenseCode = activationCodeTextBox.Text;
             // The code is captured before the text box is masked; controls stay disabled until a
             // failure branch re-enables them or the application exits.
             activationButton.Enabled = false;
             activationCodeTextBox.Enabled = false;
             activationCodeTextBox.Text = "*****************";
             // Two steps of 20 put the bar at 40 (out of the default maximum of 100), which the
             // failure branches below undo with matching negative increments.
             progressBar.PerformStep(); progressBar.PerformStep();
             dynamic ObjectResult = null;

             try
             {

                 // ServicePointManager is process-wide, so this also forces TLS 1.2 for every
                 // later request in the program, including the upload below.
                 ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                 string strApiURLandParams = URLinfo + InputLicenseCode;
                 
                 // Create a request for the URL.
                 HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(strApiURLandParams);
                 // Uses the system proxy and the logged-on user's credentials, so activation can
                 // work behind an authenticating proxy.
                 webRequest.Proxy = WebRequest.DefaultWebProxy;
                 webRequest.Credentials = CredentialCache.DefaultCredentials;
                 webRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
                 webRequest.ContentType = "application/json; charset=utf-8";
                 webRequest.Method = "GET";
                 webRequest.Accept = "application/json";

                 // Get the response.
                 HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                 string ResponseFromServer = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();

                 // The reply is parsed without a type, so the Result member below is read
                 // dynamically.
                 ObjectResult = JsonConvert.DeserializeObject(ResponseFromServer);

             }

             catch (Exception)
             {
                 activationButton.Enabled = true; activationCodeTextBox.Enabled = true;
                 // Any failure during the lookup, including a bad status code or unparsable JSON,
                 // ends here: the bar goes from 40 back to 0.
                 progressBar.Increment(-1 * 40); activationCodeTextBox.Text = "Failed. Network Problem.";
                 return;    //Server Problem
             }

             
             string result = ObjectResult.Result;
             // Only the exact text "Valid License" continues; any other value, or none at all,
             // takes the invalid-license branch.
             if (result != null && result != "" && result.Equals("Valid License"))
             {
                 progressBar.PerformStep();

                 //2. Save License Profile and Upload to Server

                 ProfileWinCtrl profileWinCtrl = new ProfileWinCtrl();
                 // The profile control is never shown: its buttons are hidden and its size is
                 // zero, and it is used only for its data and save logic.
                 profileWinCtrl.Buttons_Visible = false; profileWinCtrl.Size = new Size(0, 0);

                 profileWinCtrl.UpdateData();
                 // The returned path is both the file that gets uploaded and the source of the
                 // base name used for the grant file.
                 string UploadFileNameSpecial = profileWinCtrl.specialSave();

                 try
                 {
                     WebClient client = new WebClient();
                     client.Headers.Add("Content-Type", "binary/octet-stream");
                     byte[] result_upload = client.UploadFile(URLupload + InputLicenseCode, "POST", UploadFileNameSpecial);
                     string result_upload_decoded = System.Text.Encoding.UTF8.GetString(result_upload, 0, result_upload.Length);
                     
                     // An empty reply, or one containing "FAIL", is sent to the catch below like a
                     // network error.
                     if (result_upload_decoded == null || result_upload_decoded == "" || result_upload_decoded.Contains("FAIL"))
                         throw new Exception("Failed to send license info.");
                     
                     progressBar.PerformStep();

                     //3. Keep the License File

                     string[] spl = UploadFileNameSpecial.Split(new string[] { "LicenseRequestData_" }, StringSplitOptions.None);
                     // The base name is the text between the first "LicenseRequestData_" and the
                     // next underscore. For example, "…LicenseRequestData_AB12_x.dat" yields
                     // "AB12".
                     string[] spl_onlybasename = spl[1].Split('_');
                     // Drops the first character and the last two of the command line. A line of
                     // the form quote, path, quote, space becomes the bare executable path, whose
                     // folder receives the grant file.
                     string SaveLocation = Path.GetDirectoryName(Environment.CommandLine.Substring(1, Environment.CommandLine.Length - 3));
                     string LicenseFileSavePath = SaveLocation + "\\BaseLicenseGrant_" + spl_onlybasename[0] + "_FILMQAPRO_.txt";
                     StreamWriter licensefilesw = new StreamWriter(LicenseFileSavePath, false);
                     // The server's upload reply itself is the license grant, so it is written
                     // unchanged and any existing file is overwritten.
                     licensefilesw.Write(result_upload_decoded); licensefilesw.Close();

                     // Set before the message box so that the closing triggered by
                     // Application.Exit does not take the unactivated path.
                     activated = true;
                     progressBar.PerformStep();

                     DialogResult dialogResult = MessageBox.Show("Successfully Activated! Please restart FilmQA Pro v.7.", "Activated", MessageBoxButtons.OK, MessageBoxIcon.Information);

                     Application.Exit();
                 }
                 catch (Exception)
                 {
                     activationButton.Enabled = true; activationCodeTextBox.Enabled = true;
                     // Covers upload, server-rejection and file-writing failures: the bar goes
                     // from 60 back to 0.
                     progressBar.Increment(-1 * 60); activationCodeTextBox.Text = "Failed to activate. Network Error.";
                 }   //End of catch
             }
             else   // invalid license case
             {
                 activationButton.Enabled = true; activationCodeTextBox.Enabled = true;
                 // Rewinds from 40 to 0 so a retry starts from an empty bar.
                 progressBar.Increment(-1 * 40); activationCodeTextBox.Text = "Invalid License";

             }

	    }  // end of activationButton_Click function

        /// <summary>
        /// Form.CenterToScreen is protected; this exposes it to callers.
        /// </summary>
        public new void CenterToScreen() {  base.CenterToScreen(); }

        /// <summary>
        /// Closing without activation ends the whole application, so it cannot be used until
        /// activated.
        /// </summary>
        void ActivationCodeDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!activated)
               Application.Exit();

        }


    }   // end of class
}
