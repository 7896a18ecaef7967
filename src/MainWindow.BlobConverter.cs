/*
 * Holds part of the main window's logic and several nested helper types. The export handler turns
 * the state of the filter controls into a marker-and-separator text, encodes it as Base64 and
 * writes it to a file the user picks. Two token providers get Microsoft Graph access tokens
 * silently through MSAL and store each result in the shared static Constants class, one for the
 * source side and one for the target side. BlobConverter takes a database cell value and
 * classifies it as text or binary content. It peels byte-order marks, UTF-8, 8-bit code pages,
 * quoted-printable, Base64, GZIP and ZLIB layers, and it calls itself again on each unpacked
 * payload.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WelneLix
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds a settings file in a fixed order: date range, sender, CC, from, password, date
		/// text, custom name. Each field writes a marker followed by a separator, and a value and
		/// separator only when its box is checked; the password value is encrypted for the current
		/// user. Whatever reads the file must walk the fields in this same order.
		/// </summary>
		private void OnExportClick(object obj, System.EventArgs e)
		{
			// Any exception from the dialog or the encoding steps reaches the empty outer catch,
			// so the export ends without a message.
			try
			{
				// The default file name is the current time, formatted with a table pattern, plus
				// a table suffix.
				string currentDateTime = System.DateTime.Now.ToString(App.Strings.StringTable.Bg());
				currentDateTime += App.Strings.StringTable.GetString1460();
				string filename = currentDateTime;

				saveDialog.FileName = filename;

				if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string FileName = saveDialog.FileName;
					// The text opens with a header marker and a separator, before any field.
					string vars = App.Strings.StringTable.GetString1456();
					vars += App.Strings.StringTable.StringAt767();

					try
					{
						// Each field has its own try with an empty catch, so a failure in one
						// field lets the export go on with the next one.
						if (dateFilterCheck2.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							// The range writes two values, From first and then To.
							System.DateTime _FromDate = fromDatePicker.Value;
							System.DateTime _ToDate = toDatePicker.Value;

							// DateTime.ToString() with no arguments uses the current culture's
							// default format, so the reader must parse the values under the same
							// culture.
							vars += _FromDate.ToString();
							vars += App.Strings.StringTable.StringAt767();

							vars += _ToDate.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						if (senderFilterCheck.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var senderText = senderFilterBox.Text.ToString();

							vars += senderText.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						if (ccFilterCheck.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var ccText = ccFilterBox.Text.ToString();

							vars += ccText.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						if (fromFilterCheck.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var fromText = fromFilterBox.Text.ToString();

							vars += fromText.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						// The password field uses the same marker scheme as the other fields; only
						// its value differs.
						if (passwordCheckBox.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var passwordText = passwordTextBox.Text.ToString();

							// The password is stored encrypted for the current user (DPAPI), as
							// Base64 of the protected bytes; only that user can read it back.
							vars += System.Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(passwordText), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						if (dateFilterCheck.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var dateText = dateFilterBox.Text.ToString();

							vars += dateText.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					try
					{
						if (customNameCheck.Checked)
						{
							vars += App.Strings.StringTable.GetString1458();
							vars += App.Strings.StringTable.StringAt767();

							var customName = customNameBox.Text.ToString();

							vars += customName.ToString();
							vars += App.Strings.StringTable.StringAt767();
						}
						else
						{
							vars += App.Strings.StringTable.GetString1461();
							vars += App.Strings.StringTable.StringAt767();
						}
					}
					catch
					{

					}

					// Save as base64 encoded string
					try
					{
						// The whole text becomes UTF-8 bytes and then Base64, and the Base64
						// string is written as UTF-8 bytes. A reader must reverse these steps:
						// UTF-8, then Base64, then UTF-8 again.
						byte[] dats = System.Text.Encoding.UTF8.GetBytes(vars);
						vars = System.Convert.ToBase64String(dats);
						System.IO.File.WriteAllBytes(FileName, System.Text.Encoding.UTF8.GetBytes(vars));
					}
					catch (System.Exception ex)
					{
						// A file that cannot be written is reported, and no success is shown.
						System.Windows.Forms.MessageBox.Show(ex.Message, this.MessageBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
						return;
					}

					// The success box is reached only when the write did not throw, because the
					// write's catch returns first.
					System.Windows.Forms.MessageBox.Show(App.Strings.StringTable.GetString1462(), this.MessageBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				}
			}
			catch
			{

			}
		}


		private void OnClearPasswordClick(object obj, System.EventArgs e)
		{
			passwordTextBox.Text = string.Empty;
		}

		/// <summary>
		/// Showing the controls again also resets the status label to a fixed table text; hiding
		/// them leaves the text as it is.
		/// </summary>
		private void OnHideDetailsChanged(object obj, System.EventArgs e)
		{
			if (hideDetailsCheckBox.Checked)
			{
				detailsCheckBox.Visible = false;
				statusLabel.Visible = false;
				passwordBox.Visible = false;
			}
			else
			{
				detailsCheckBox.Visible = true;
				statusLabel.Visible = true;
				passwordBox.Visible = true;
				statusLabel.Text = App.Strings.StringTable.ca();
			}
		}

		/// <summary>
		/// Both encodings are created once and shared by the static decoders below. Code page 28591
		/// is ISO-8859-1 and 1252 is Windows-1252.
		/// </summary>
		private static readonly System.Text.Encoding latin1Encoding = System.Text.Encoding.GetEncoding(28591);
		private static readonly System.Text.Encoding windows1252Encoding = System.Text.Encoding.GetEncoding(1252);

		/// <summary>
		/// Nodes[0] is rootNode only when the tree was empty before the Add. The second Expand
		/// needs rootNode to have at least one child, otherwise the index throws.
		/// </summary>
		private void AddAndExpandRootNode()
		{
			sourceTreeView.Nodes.Add(rootNode);
			sourceTreeView.Nodes[0].Expand();
			sourceTreeView.Nodes[0].Nodes[0].Expand();
		}

    /// <summary>
    /// Looks up one column by a table name and compares its text with two table values, ignoring
    /// case. A null cell gives a null string, which matches neither value.
    /// </summary>
    internal static bool IsMatchingRow(System.Data.DataRow row)
    {
      string folderStr = row[App.Strings.StringTable.GetString1463()]?.ToString();

      return string.Equals(folderStr, App.Strings.StringTable.GetString1464(), System.StringComparison.OrdinalIgnoreCase) ||
             string.Equals(folderStr, App.Strings.StringTable.GetString1465(), System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Uses the same column and the same two comparisons as IsMatchingRow, so both return the same
    /// answer for any row.
    /// </summary>
    internal static bool IsMatchingRowLegacy(System.Data.DataRow row)
    {
      string folderStr = row[App.Strings.StringTable.GetString1463()]?.ToString();

      return string.Equals(folderStr, App.Strings.StringTable.GetString1464(), System.StringComparison.OrdinalIgnoreCase) ||
             string.Equals(folderStr, App.Strings.StringTable.GetString1465(), System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Passes the session's connection, table list and column map to AnyTableHoldsFolder and
    /// returns its answer unchanged. The method itself does not assign parms.
    /// </summary>
    private static bool ResolveAccount(string folderName, ref DatabaseSession parms)
    {
      return AnyTableHoldsFolder(parms.Connection, folderName, parms.Tables, parms.ColumnMap);
    }


    /// <summary>
    /// Plain holder for one account row: an ID and a user name.
    /// </summary>
    public class StoreAccountsTable
		{
			public int iAccountID;

			public string szUserName;
		}

		/// <summary>
		/// Plain holder for one container row. It links to its parent through iParentContainerID
		/// and to its account through iAccountID; hItemDB is typed as object.
		/// </summary>
		public sealed class StoreDBContainersTable
		{
			public string szDBPath;

			public int iContainerID;

			public int iParentContainerID;

			public int iAccountID;

			public string szLabel;

			public object hItemDB;
		}

		/// <summary>
		/// Plain holder for one message row: received time, subject, read flag and a body ID.
		/// </summary>
		public class StoreMessagesTable
		{
			public System.DateTime Received;

			public string strSubject;

			public bool isRead;

			public int iMessageBodyID;
		}
		/// <summary>
		/// Shows a message box owned by a temporary TopMost host form, so the box opens above other
		/// windows. The shorter overloads default to OK, and the one-argument overload also uses an
		/// empty title.
		/// </summary>
		public static class TopMostMessageBox
		{

			public static System.Windows.Forms.DialogResult Show(string message)
			{
				return Show(message, string.Empty, MessageBoxButtons.OK);
			}

			public static System.Windows.Forms.DialogResult Show(string message, string title)
			{
				return Show(message, title, MessageBoxButtons.OK);
			}


			public static System.Windows.Forms.DialogResult Show(string message, string title, MessageBoxButtons buttons)
			{
				// Create a host form that is a TopMost form.
				// This will serve as the parent of the message box 
				// and will ensure that the message box is also a TopMost.
				Form topmostForm = new Form();
				// The host is 1x1 pixels and placed by hand from the virtual screen's bounds plus
				// 10, so it is not centred on a monitor.
				topmostForm.Size = new System.Drawing.Size(1, 1);
				topmostForm.StartPosition = FormStartPosition.Manual;
				System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
				topmostForm.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
				topmostForm.Show();
				// Make sure it is your focus
				topmostForm.Focus();
				topmostForm.BringToFront();
				// Set it to topmost
				topmostForm.TopMost = true;

				// Show the MessageBox
				var result = MessageBox.Show(topmostForm, message, title, buttons);
				// The host form is disposed only after the modal box has returned, so the box
				// keeps its owner while it is open.
				topmostForm.Dispose(); // clean it up all the way

				return result; // return the result
			}
		}

		/// <summary>
		/// Holds a name, a string-to-string map and a count for one profile.
		/// </summary>
		private sealed class ProfileEntry
		{
			public string name;

			public System.Collections.Generic.Dictionary<string, string> values;

			public int count;
		}

    /// <summary>
    /// Token provider for the target side. It gets tokens silently through an MSAL public client
    /// and stores each result in Constants.resultTarget, where GetRefreshAccessTokenAsync reads the
    /// account back.
    /// </summary>
    public class GraphTokenProviderTarget : Aspose.Email.Clients.ITokenProvider
    {
      /// <summary>
      /// Eight scope strings from the table; every silent acquisition and refresh requests all of
      /// them.
      /// </summary>
      public string[] scopes = new string[]
      {
        App.Strings.StringTable.GetString1505(),
        App.Strings.StringTable.GetString1506(),
        App.Strings.StringTable.GetString1507(),
        App.Strings.StringTable.GetString1508(),
        App.Strings.StringTable.GetString1509(),
        App.Strings.StringTable.GetString1510(),
        App.Strings.StringTable.GetString1511(),
        App.Strings.StringTable.GetString1512()
      };

      /// <summary>
      /// The MSAL client is built once per provider from the client ID, a table redirect URI and
      /// the public Azure cloud with a table tenant. It is reused, so its account cache persists
      /// between calls.
      /// </summary>
      private readonly Microsoft.Identity.Client.IPublicClientApplication publicClient;
      /// <summary>
      /// The API URL is stored here but is not read anywhere in this class.
      /// </summary>
      private readonly string[] apiUrls;

      /// <summary>
      /// Last access token obtained. It is set by GetAccessToken, by AcquireTokenAsync and by the
      /// refresh method.
      /// </summary>
      private string cachedToken;

      public GraphTokenProviderTarget(AccessParameters accessParams)
      {
        publicClient = Microsoft.Identity.Client.PublicClientApplicationBuilder
            .Create(accessParams.ClientId)
            .WithRedirectUri(App.Strings.StringTable.GetString1513())
            .WithAuthority(Microsoft.Identity.Client.AzureCloudInstance.AzurePublic, App.Strings.StringTable.StringAt531(), true)
            .Build();

        apiUrls = new string[] { accessParams.ApiUrl };
      }

      public void Dispose()
      {
      }

      public Aspose.Email.Clients.OAuthToken GetAccessToken()
      {
        return GetAccessToken(false);
      }

      /// <summary>
      /// Returns the cached token unless the caller forces a new one. When AcquireTokenAsync
      /// returns null, cachedToken stays null, so the next call tries again instead of reusing a
      /// value.
      /// </summary>
      public Aspose.Email.Clients.OAuthToken GetAccessToken(bool ignoreExistingToken)
      {
        if (!ignoreExistingToken && cachedToken != null)
        {
          return new Aspose.Email.Clients.OAuthToken(cachedToken);
        }

        // Acquire token asynchronously and synchronously wait
        cachedToken = AcquireTokenAsync().GetAwaiter().GetResult();

        return new Aspose.Email.Clients.OAuthToken(cachedToken);
      }

      /// <summary>
      /// Gets a token silently for the first account in the MSAL cache. A service error whose
      /// message contains a table string clears resultTarget and gives null; any other exception
      /// propagates to the caller.
      /// </summary>
      private async System.Threading.Tasks.Task<string> AcquireTokenAsync()
      {
        try
        {
          // Attempt silent token acquisition
          var accounts = await publicClient.GetAccountsAsync();
          var account = accounts.FirstOrDefault();

          // The result goes into shared static state, not a field, so the refresh method can later
          // take its Account from it.
          Constants.resultTarget = await publicClient.AcquireTokenSilent(scopes, account).ExecuteAsync();
        }
        catch (Microsoft.Identity.Client.MsalServiceException ex) when (ex.Message.Contains(App.Strings.StringTable.GetString1515()))
        {
					System.Console.WriteLine(App.Strings.StringTable.GetString1516());
				  Constants.resultTarget = null;
				}

		    if (Constants.resultTarget == null)
        {
          return null;
        }
        else
        {
			    // A success also sets iAsyncThreadRet to 1, which other code can poll to learn
			    // that a token arrived.
			    cachedToken = Constants.resultTarget.AccessToken;

				  Constants.iAsyncThreadRet = 1;

          return Constants.resultTarget.AccessToken;
        }
	    }

	    /// <summary>
	    /// Refresh the token on Azure AD using MSAL.NET
	    /// </summary>
	    public string GetRefreshAccessTokenAsync()
	    {

		    try
		    {
			    var acct = Constants.resultTarget.Account;
					// Needs resultTarget from an earlier successful acquisition, because its
					// Account is the one refreshed. WithForceRefresh(true) makes MSAL skip its
					// cached access token, and .Result blocks the calling thread until the request
					// ends.
					Constants.resultTarget =  publicClient.AcquireTokenSilent(scopes, acct).WithForceRefresh(true).ExecuteAsync().Result;

					System.Console.WriteLine(App.Strings.StringTable.GetString1514());
		    }
		    catch (Microsoft.Identity.Client.MsalServiceException ex) when (ex.Message.Contains(App.Strings.StringTable.GetString1515()))
		    {
					System.Console.WriteLine(App.Strings.StringTable.GetString1516());
			    Constants.resultTarget = null;
			    
		    }

				// Gives the same return shape as AcquireTokenAsync: null when no result, otherwise
				// the new token, which also replaces cachedToken.
				if (Constants.resultTarget == null)
        {
			    return null;
        }
				else
        {
	        cachedToken = Constants.resultTarget.AccessToken;

	        Constants.iAsyncThreadRet = 1;

					return Constants.resultTarget.AccessToken;
				}
	    }
    }
    /// <summary>
    /// Source-side twin of GraphTokenProviderTarget, with the same scopes, client setup and
    /// caching. It reads and writes Constants.result instead of Constants.resultTarget, so the two
    /// providers keep separate results but share iAsyncThreadRet.
    /// </summary>
    public class GraphTokenProvider : Aspose.Email.Clients.ITokenProvider
    {
      public string[] scopes = new string[] { App.Strings.StringTable.GetString1505(), App.Strings.StringTable.GetString1506(), App.Strings.StringTable.GetString1507(), App.Strings.StringTable.GetString1508(), App.Strings.StringTable.GetString1509(), App.Strings.StringTable.GetString1510(), App.Strings.StringTable.GetString1511(), App.Strings.StringTable.GetString1512() };

      private readonly Microsoft.Identity.Client.IPublicClientApplication publicClient;
      private readonly string[] apiUrls;
      private string cachedToken;

      public GraphTokenProvider(AccessParameters accessParams)
      {
        publicClient = Microsoft.Identity.Client.PublicClientApplicationBuilder.Create(accessParams.ClientId)
            .WithRedirectUri(App.Strings.StringTable.GetString1513())
            .WithAuthority(Microsoft.Identity.Client.AzureCloudInstance.AzurePublic, App.Strings.StringTable.StringAt531(), true)
            .Build();

        apiUrls = new string[] { accessParams.ApiUrl };
      }

      public void Dispose()
      {
      }

      public Aspose.Email.Clients.OAuthToken GetAccessToken()
      {
        return GetAccessToken(false);
      }

    /// <summary>
    /// Returns the cached token unless forced. A null result from acquisition leaves cachedToken
    /// null, so the next call tries again.
    /// </summary>
    public Aspose.Email.Clients.OAuthToken GetAccessToken(bool ignoreExistingToken)
    {
      if (!ignoreExistingToken && cachedToken != null)
      {
        return new Aspose.Email.Clients.OAuthToken(cachedToken);
      }

      // Acquire token asynchronously and synchronously wait
      cachedToken = AcquireTokenAsync().GetAwaiter().GetResult();

      return new Aspose.Email.Clients.OAuthToken(cachedToken);
    }

    /// <summary>
    /// Silent acquisition for the first cached account. A matching service error clears
    /// Constants.result and gives null; other exceptions propagate.
    /// </summary>
    private async System.Threading.Tasks.Task<string> AcquireTokenAsync()
    {
      try
      {
        // Attempt silent token acquisition
        var accounts = await publicClient.GetAccountsAsync();
        var account = accounts.FirstOrDefault();

        Constants.result = await publicClient.AcquireTokenSilent(scopes, account).ExecuteAsync();
      }
      catch (Microsoft.Identity.Client.MsalServiceException ex) when (ex.Message.Contains(App.Strings.StringTable.GetString1515()))
      {
				System.Console.WriteLine(App.Strings.StringTable.GetString1516());
				Constants.result = null;
      }


      if (Constants.result == null)
      {
        return null;
      }
      else
      {
	      cachedToken = Constants.result.AccessToken;

	      Constants.iAsyncThreadRet = 1;

        return Constants.result.AccessToken;
      }
    }

    /// <summary>
    /// Refresh the token on Azure AD using MSAL.NET
    /// </summary>
    public string GetRefreshAccessTokenAsync()
    {

	    try
	    {
		    // Takes its account from Constants.result, so a successful AcquireTokenAsync must come
		    // first.
		    var acct = Constants.result.Account;
		    Constants.result =  publicClient.AcquireTokenSilent(scopes, acct).WithForceRefresh(true).ExecuteAsync().Result;

		    System.Console.WriteLine(App.Strings.StringTable.GetString1514());
	    }
	    catch (Microsoft.Identity.Client.MsalServiceException ex) when (ex.Message.Contains(App.Strings.StringTable.GetString1515()))
	    {
		    System.Console.WriteLine(App.Strings.StringTable.GetString1516());
		    Constants.result = null;
			    
	    }

	    if (Constants.result == null)
	    {
		    return null;
	    }
	    else
	    {
		    cachedToken = Constants.result.AccessToken;

		    Constants.iAsyncThreadRet = 1;

		    return Constants.result.AccessToken;
	    }
	}
    }

		/// <summary>
		/// Settings for building a token provider. Only ClientId and ApiUrl are read by the
		/// providers here, and Authority and ApiUrl come from fixed table strings, not from
		/// TenantId.
		/// </summary>
		public class AccessParameters
		{
			public string TenantId { get; set; }

			public string ClientId { get; set; }

			public string ClientSecret { get; set; }

			public string UserId { get; set; }

			public Uri Authority => new Uri(App.Strings.StringTable.GetString1517());

			public string ApiUrl
			{
				get { return App.Strings.StringTable.GetString1518(); }
			}
		}
		/// <summary>
		/// Static state shared across the window and both providers. Reads see whatever the last
		/// acquisition or refresh stored.
		/// </summary>
		public class Constants
		{
			public static GraphTokenProvider tokenProviderSource;

			public static GraphTokenProviderTarget tokenProviderTarget;

			/// <summary>
			/// Last source-side MSAL result. It is null before the first success and after a
			/// matching service error.
			/// </summary>
			public static Microsoft.Identity.Client.AuthenticationResult result = null;

			public static Microsoft.Identity.Client.AuthenticationResult resultTarget = null;

			/// <summary>
			/// The token providers here only ever set this to 1, on each successful acquisition or
			/// refresh.
			/// </summary>
			public static int iAsyncThreadRet = 0;

			public static Aspose.Email.Clients.Graph.IGraphClient client = null;

			public static Aspose.Email.Clients.Graph.IGraphClient clientTarget = null;

			public static Microsoft.Graph.GraphServiceClient graphClientTarget = null;

			public static Microsoft.Graph.GraphServiceClient clientAdmin = null;

			public static string adminTenantName = App.Strings.StringTable.GetString1519();

			public static string AdminTenantID = string.Empty;

			public static string AdminTenantTargetID = string.Empty;

			/// <summary>
			/// Holds the same table entry that AccessParameters.ApiUrl returns.
			/// </summary>
			public static string[] scopes = new String[]
			{
				App.Strings.StringTable.GetString1518()
			};

			public static String redirectUri = App.Strings.StringTable.GetString1513();


			public static string ERROR_FORMAT = App.Strings.StringTable.StringAt853();

			// Public client of the target tenant, kept for the silent token refresh.
			public static Microsoft.Identity.Client.IPublicClientApplication clientApplicationTarget = null;

			// Graph $select lists for the contact folder queries.
			public static string[] SELECT_CONTACT_FOLDERS = new String[] { "id", "displayName", "parentFolderId" };

			public static string[] SELECT_ONLY_ID = new String[] { "id" };

			// Leads every line of the transform error log.
			public static string SPACE = " ";
		}

    /// <summary>
    /// Credential that hands back one fixed access token, whatever context is requested.
    /// </summary>
    internal class AccessTokenCredential : Azure.Core.TokenCredential
    {
      private Azure.Core.AccessToken token;

      /// <summary>
      /// A token built from a bare string gets DateTimeOffset.MinValue as its expiry.
      /// </summary>
      public AccessTokenCredential(string token) : this(new Azure.Core.AccessToken(token, DateTimeOffset.MinValue))
      {
      }

      public AccessTokenCredential(Azure.Core.AccessToken accessToken)
      {
        token = accessToken;
      }

      /// <summary>
      /// Returns the stored token for every request context; it never fetches or renews one.
      /// </summary>
      public override Azure.Core.AccessToken GetToken(Azure.Core.TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken)
      {
        return token;
      }

      public override System.Threading.Tasks.ValueTask<Azure.Core.AccessToken> GetTokenAsync(Azure.Core.TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken)
      {
        return new System.Threading.Tasks.ValueTask<Azure.Core.AccessToken>(token);
      }
    }
		public static partial class BlobConverter
    {
			/// <summary>
			/// Entry point for one database value. Null and DBNull give default text content, a
			/// string goes to FromText, and a byte array goes to FromBytes. Any other value is
			/// turned into a string, and if that conversion throws the result is empty binary
			/// content.
			/// </summary>
			public static BlobContent FromDbValue(object value)
			{

				if (value == null || value == DBNull.Value)
					return CreateTextContent(App.Strings.StringTable.aj(), App.Strings.StringTable.GetCachedString1038(), App.Strings.StringTable.GetCachedString1065());

				if (value is string s)
					return FromText(s);

				if (value is byte[] bytes)
					return FromBytes(bytes);

				try
				{
					return FromText(Convert.ToString(value) ?? App.Strings.StringTable.aj());
				}
				catch
				{
					return CreateBinaryContent(Array.Empty<byte>(), App.Strings.StringTable.GetString1520(), App.Strings.StringTable.GetString1521());
				}
			}

			/// <summary>
			/// Returns a BlobContent for raw bytes: decoded text when the bytes hold text, otherwise the
			/// unpacked GZIP, ZLIB or Base64 payload, and binary content as the last resort.
			/// </summary>
			private static BlobContent FromBytes(byte[] data)
			{
				// Text detection runs first, so the GZIP, ZLIB and Base64 checks see only bytes
				// that TryDecodeText rejected. Each unpacked payload goes back through FromBytes,
				// so nested layers such as Base64 around GZIP are all peeled.
				if (data == null)
					return CreateBinaryContent(Array.Empty<byte>(), App.Strings.StringTable.GetString1520(), App.Strings.StringTable.GetString1521());

				// Text Encoding detection
				if (TryDecodeText(data, out var encStr))
					return FromText(encStr);
        // End Text Encoding detection

				var span = data.AsSpan();

				if (IsGzip(span))
				{
					var gunzipBytes = Gunzip(data);
					// A failed gunzip gives null and falls through to the next check instead of
					// throwing.
					if (gunzipBytes != null)
						return FromBytes(gunzipBytes);
				}

				if (IsZlib(span))
				{
					var inflateBytes = Inflate(data);
					if (inflateBytes != null)
						return FromBytes(inflateBytes);
				}

				if (TryReadBase64Text(data, out var base64Text) && TryFromBase64(base64Text, out var base64Bytes))
					return FromBytes(base64Bytes);

				// Unlike FromText, TryFromText returns null when no marker matches, so text with
				// no known marker ends as binary content.
				if (TryDecodeLatin1(data, out var latin1Text))
				{
					var content = TryFromText(latin1Text);
					if (content != null)
						return content;
				}

				return CreateBinaryContent(data, App.Strings.StringTable.GetString1520(), App.Strings.StringTable.GetString1521());
			}

			/// <summary>
			/// Picks a MIME type and extension from markers in order, and the first match wins. The
			/// first check is case-sensitive. The second ignores leading whitespace. Two markers in
			/// the third group must stand at the very start (IndexOf == 0), while the others may
			/// appear anywhere. With no match the text keeps the default type.
			/// </summary>
			private static BlobContent FromText(string text)
			{
				if (text == null)
					return CreateTextContent(App.Strings.StringTable.aj(), App.Strings.StringTable.GetCachedString1038(), App.Strings.StringTable.GetCachedString1065());

				if (text.StartsWith(App.Strings.StringTable.GetString1522(), StringComparison.Ordinal))
					return CreateTextContent(text, App.Strings.StringTable.GetString1523(), App.Strings.StringTable.GetCachedString1001());

				if (text.TrimStart().StartsWith(App.Strings.StringTable.GetString1524(), StringComparison.OrdinalIgnoreCase) ||
				    text.IndexOf(App.Strings.StringTable.GetString1525(), StringComparison.OrdinalIgnoreCase) >= 0)
					return CreateTextContent(text, App.Strings.StringTable.GetCachedString1039(), App.Strings.StringTable.GetCachedString981());

				if (text.IndexOf(App.Strings.StringTable.GetString1526(), StringComparison.OrdinalIgnoreCase) >= 0 ||
				    text.IndexOf(App.Strings.StringTable.GetString1527(), StringComparison.OrdinalIgnoreCase) == 0 ||
				    text.IndexOf(App.Strings.StringTable.GetString1528(), StringComparison.OrdinalIgnoreCase) == 0 ||
				    text.IndexOf(App.Strings.StringTable.GetString1529(), StringComparison.OrdinalIgnoreCase) >= 0)
					return CreateTextContent(text, App.Strings.StringTable.GetString1530(), App.Strings.StringTable.GetCachedString994());

				// Default Text Fallback
				return CreateTextContent(text, App.Strings.StringTable.GetCachedString1038(), App.Strings.StringTable.GetCachedString1065());
			}

			/// <summary>
			/// Same marker checks as FromText, but without the two start-only markers, and it gives
			/// null for an empty string or no match.
			/// </summary>
			private static BlobContent TryFromText(string str)
			{
				if (string.IsNullOrEmpty(str))
					return null;

				if (str.StartsWith(App.Strings.StringTable.GetString1522(), StringComparison.Ordinal))
					return CreateTextContent(str, App.Strings.StringTable.GetString1523(), App.Strings.StringTable.GetCachedString1001());

				if (str.TrimStart().StartsWith(App.Strings.StringTable.GetString1524(), StringComparison.OrdinalIgnoreCase) ||
				    str.IndexOf(App.Strings.StringTable.GetString1525(), StringComparison.OrdinalIgnoreCase) >= 0)
					return CreateTextContent(str, App.Strings.StringTable.GetCachedString1039(), App.Strings.StringTable.GetCachedString981());

				if (str.IndexOf(App.Strings.StringTable.GetString1526(), StringComparison.OrdinalIgnoreCase) >= 0 ||
				    str.IndexOf(App.Strings.StringTable.GetString1529(), StringComparison.OrdinalIgnoreCase) >= 0)
					return CreateTextContent(str, App.Strings.StringTable.GetString1530(), App.Strings.StringTable.GetCachedString994());

				return null;
			}

    /// <summary>
    /// Returns false only when the bytes are neither valid UTF-8 nor accepted by TryDecodeCodePage;
    /// null and empty input count as decoded text.
    /// </summary>
    private static bool TryDecodeText(byte[] data, out string encodedString)
    {
      encodedString = null;

      if (data == null || data.Length == 0)
      {
        encodedString = App.Strings.StringTable.aj();
        return true;
      }

      // --- BOM cases ---
      if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
      {
        encodedString = Encoding.UTF8.GetString(data, 3, data.Length - 3);
        return true;
      }
      // FF FE followed by 00 00 is the UTF-32 little-endian mark, so it is left for the later
      // check instead of being read as UTF-16.
      if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE &&
          !(data.Length >= 4 && data[2] == 0x00 && data[3] == 0x00))
      {
        encodedString = Encoding.Unicode.GetString(data, 2, data.Length - 2);
        return true;
      }
      if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
      {
        encodedString = Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
        return true;
      }
      if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xFE && data[2] == 0x00 && data[3] == 0x00)
      {
        encodedString = Encoding.UTF32.GetString(data, 4, data.Length - 4);
        return true;
      }
      if (data.Length >= 4 && data[0] == 0x00 && data[1] == 0x00 && data[2] == 0xFE && data[3] == 0xFF)
      {
        encodedString = new UTF32Encoding(bigEndian: true, byteOrderMark: true).GetString(data, 4, data.Length - 4);
        return true;
      }

      // --- Prefer UTF-8 if valid ---
      if (IsValidUtf8(data))
      {
        // Pure ASCII is valid UTF-8, so all ASCII input ends in this branch.
        encodedString = Encoding.UTF8.GetString(data);

        // If the content *looks* like a Base64 string, decode it
        if (IsBase64String(encodedString, minLength: 16) &&
            TryFromBase64(encodedString, out var decodedBytes) &&
            IsValidUtf8(decodedBytes))
        {
          encodedString = Encoding.UTF8.GetString(decodedBytes);
        }
        else if (IsQuotedPrintable(encodedString))
        {
          encodedString = DecodeQuotedPrintable(encodedString);
        }

        return true;
      }

      // --- Legacy 8-bit text detection ---
      if (TryDecodeCodePage(data, out var decoded8))
      {
        if (IsQuotedPrintable(decoded8))
          decoded8 = DecodeQuotedPrintable(decoded8);
        else
        {
          if (IsBase64String(decoded8, minLength: 16) &&
              TryFromBase64(decoded8, out var decodedBytes))
          {
            // In this branch a Base64 payload goes back through TryDecodeText, so it may be
            // unwrapped several times. If the payload is not text, the undecoded string is kept.
            if (TryDecodeText(decodedBytes, out var decodedText))
            {
              encodedString = decodedText;
              return true;
            }
          }
        }

        encodedString = decoded8;
        return true;
      }

      return false;
    }

    // Strict decode: zero-byte veto + high printable ratio; prefers Latin-1 over cp1252
    private static bool TryDecodeCodePage(byte[] data, out string text)
    {
      text = null;
      if (data == null || data.Length == 0) { text = App.Strings.StringTable.aj(); return true; }

      // Bytes 0x80 and above and 0x7F count as printable. Only bytes below 0x20, other than tab,
      // LF and CR, count as control bytes.
      int printable = 0, zeros = 0, total = data.Length;

      for (int i = 0; i < total; i++)
      {
        byte b = data[i];
        // Any 0x00 byte rejects the whole input at once.
        if (b == 0x00) { zeros++; if (zeros > 0) return false; }

        bool isControl = b < 0x20 && b != 0x09 && b != 0x0A && b != 0x0D; // allow \t\n\r
        if (!isControl) printable++;
      }

      var ratio = (double)printable / total;
      // Example: 100 bytes with 8 control bytes give 92/100 = 0.92 and pass; 9 control bytes give
      // 0.91 and are rejected.
      if (ratio < 0.92) return false;

      // Prefer ISO-8859-1 (strict) → Windows-1252 (fallback)
      try { text = latin1Encoding.GetString(data); return true; } catch { }
      try { text = windows1252Encoding.GetString(data); return true; } catch { }
      text = null;
      return false;
    }

		/// <summary>
		/// Treats the string as quoted-printable if it contains a table marker or matches a table
		/// regular expression.
		/// </summary>
		private static bool IsQuotedPrintable(string s)
    {
      if (string.IsNullOrEmpty(s)) return false;
      return s.IndexOf(App.Strings.StringTable.GetString1531(),
				StringComparison.Ordinal) >= 0 || System.Text.RegularExpressions.Regex.IsMatch(s, App.Strings.StringTable.GetString1532());
    }

    private static string DecodeQuotedPrintable(string s)
    {
      if (string.IsNullOrEmpty(s)) return s;

      // Two table strings are removed before decoding.
      s = s.Replace(App.Strings.StringTable.GetString1531(), App.Strings.StringTable.aj()).Replace(App.Strings.StringTable.GetString1533(), App.Strings.StringTable.aj());

      var output = new System.IO.MemoryStream(s.Length);
      try
      {
        for (int i = 0; i < s.Length; i++)
        {
          char c = s[i];
          // The check i + 2 < s.Length makes sure both hex characters exist. A '=' near the end,
          // or one not followed by two hex digits, is copied as it is.
          if (c == '=' && i + 2 < s.Length &&
              IsHexDigit(s[i + 1]) && IsHexDigit(s[i + 2]))
          {
            // =XX in quoted-printable
            byte b = (byte)((HexValue(s[i + 1]) << 4) + HexValue(s[i + 2]));
            output.WriteByte(b);
            i += 2;
          }
          else
          {
            // Each other char is written as its low 8 bits.
            output.WriteByte((byte)c);
          }
        }

        var bytes = output.ToArray();

        // If it still looks UTF-8 valid, use UTF-8
        if (IsValidUtf8(bytes))
          return Encoding.UTF8.GetString(bytes);

        // Else fallback to Latin-1
        return latin1Encoding.GetString(bytes);
      }
      finally
      {
        output?.Dispose();
      }
    }

    private static bool IsHexDigit(char c) =>
      (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');

		/// <summary>
		/// Expects a character that IsHexDigit has already accepted; 'b' gives 'b' - 'a' + 10 = 11.
		/// </summary>
		private static int HexValue(char c) =>
      c <= '9' ? c - '0'
      : c <= 'F' ? c - 'A' + 10
      : c - 'a' + 10;

		private static bool IsBase64String(string text, int minLength)
    {
      // minLength is checked before trimming, so surrounding whitespace counts toward it. The
      // multiple-of-4 test uses the trimmed length.
      if (string.IsNullOrWhiteSpace(text) || text.Length < minLength) return false;
      text = text.Trim();
      if ((text.Length % 4) != 0) return false;

      foreach (var c in text)
        if (!(char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '='))
          return false;

      return true;
    }

		private static bool TryDecodeLatin1(byte[] data, out string text)
    {
      try
      {
        text = latin1Encoding.GetString(data);
        return true;
      }
      catch
      {
        text = null;
        return false;
      }
    }

    /// <summary>
    /// Checks only the lead-byte pattern and the number of continuation bytes. For example, E2 82
    /// AC has lead E2 (1110xxxx), which needs 2 continuations, and both match 10xxxxxx. A lone 0x80
    /// matches no lead pattern and fails. Empty input is valid.
    /// </summary>
    private static bool IsValidUtf8(byte[] data)
    {
      int i = 0, len = data.Length;
      while (i < len)
      {
        byte b = data[i++];
        if ((b & 0x80) == 0) continue;
        int following;
        if ((b & 0xE0) == 0xC0) following = 1;
        else if ((b & 0xF0) == 0xE0) following = 2;
        else if ((b & 0xF8) == 0xF0) following = 3;
        else return false;
        for (int j = 0; j < following; j++)
        {
          if (i >= len || (data[i++] & 0xC0) != 0x80) return false;
        }
      }

      return true;
    }

    // Base64 detection
    private static bool TryReadBase64Text(byte[] data, out string base64)
    {
      base64 = null;
      // Encoding.ASCII turns bytes above 0x7F into '?', which the character check below then
      // rejects.
      var ascii = Encoding.ASCII.GetString(data).Trim();
      // Needs at least 8 characters and a length that is a multiple of 4 after trimming.
      if (ascii.Length < 8 || ascii.Length % 4 != 0) return false;

      // Accept only Base64 characters
      if (ascii.Any(c => !(char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=')))
        return false;

      base64 = ascii;
      return true;
    }

		/// <summary>
		/// Wraps Convert.FromBase64String so bad padding or bad characters give false and null
		/// instead of an exception.
		/// </summary>
		private static bool TryFromBase64(string input, out byte[] bytes)
    {
      try
      {
        bytes = Convert.FromBase64String(input);
        return true;
      }
      catch
      {
        bytes = null;
        return false;
      }
    }

		// --- GZIP & ZLIB detection helpers ---

		private static bool IsGzip(ReadOnlySpan<byte> data) => data.Length > 2 && data[0] == 0x1F && data[1] == 0x8B;

		/// <summary>
		/// 0x78 is the zlib header for deflate with a 32 KB window; 01, 9C and DA are the usual
		/// second header bytes for the different compression levels.
		/// </summary>
		private static bool IsZlib(ReadOnlySpan<byte> data) => data.Length > 2 && data[0] == 0x78 &&
      (data[1] == 0x01 || data[1] == 0x9C || data[1] == 0xDA);

		// GZIP decompression
		private static byte[] Gunzip(byte[] data)
    {
      try
      {
        using (var ms = new System.IO.MemoryStream(data))
        using (var gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
        using (var result = new System.IO.MemoryStream())
        {
          gzip.CopyTo(result);

          return result.ToArray();
        }
      }
      catch
      {
        return null;
      }
    }

    // ZLIB inflation
    private static byte[] Inflate(byte[] data)
    {
      try
      {
        // The stream skips the 2-byte zlib header and the 4-byte Adler-32 trailer. For example, a
        // 20-byte input passes bytes 2 to 15 (14 bytes) to DeflateStream.
        if (data.Length < 8) return null;
        using (var ms = new System.IO.MemoryStream(data, 2, data.Length - 2 - 4)) // strip header and footer
        using (var deflate = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
        using (var result = new System.IO.MemoryStream())
        {
          deflate.CopyTo(result);

          return result.ToArray();
        }
      }
      catch
      {
        return null;
      }
    }
    #region Utilities

    /// <summary>
    /// Text content always has non-null Text and null Bytes; IsText tells readers which field to
    /// use.
    /// </summary>
    private static BlobContent CreateTextContent(string text, string mime, string ext) =>
      new BlobContent
      {
        IsText = true,
        Text = text ?? App.Strings.StringTable.aj(),
        Bytes = null,
        MimeType = mime,
        SuggestedExtension = ext
      };

    /// <summary>
    /// Binary content always has non-null Bytes (empty for null input) and null Text.
    /// </summary>
    private static BlobContent CreateBinaryContent(byte[] data, string mime, string ext) =>
      new BlobContent
      {
        IsText = false,
        Text = null,
        Bytes = data ?? Array.Empty<byte>(),
        MimeType = mime,
        SuggestedExtension = ext
      };
    #endregion
  }
	}
}
