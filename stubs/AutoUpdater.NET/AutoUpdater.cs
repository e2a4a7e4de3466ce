// Stand-in for the AutoUpdater.NET library (namespace AutoUpdaterDotNET), only the members 010
// FilmQaPro calls, in the form of a plain update-server client: Start fetches the version XML
// from the URL given, on a background thread, and raises CheckForUpdateEvent with the version
// found compared to the running program's, or with null when the server cannot be reached or
// the XML holds no version. It never downloads an update and never ends a process:
// DownloadUpdate returns false.
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
	public class UpdateInfoEventArgs : EventArgs
	{
		public bool IsUpdateAvailable { get; internal set; }
		/// <summary>The version the update server offers.</summary>
		public Version CurrentVersion { get; internal set; }
		/// <summary>The version of the running program.</summary>
		public Version InstalledVersion { get; internal set; }
		/// <summary>Where the server says the update lies (not fetched).</summary>
		public string DownloadURL { get; internal set; }
	}

	public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

	public static class AutoUpdater
	{
		public static bool ReportErrors { get; set; }
		public static bool ShowSkipButton { get; set; }

		public static event CheckForUpdateEventHandler CheckForUpdateEvent;

		/// <summary>Checks the version XML at the URL in the background; the event is raised
		/// through the synchronization context of the caller when it has one.</summary>
		public static void Start(string appCast)
		{
			Version Installed = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
			SynchronizationContext Context = SynchronizationContext.Current;
			var Worker = new Thread(() =>
			{
				UpdateInfoEventArgs Args = Check(appCast, Installed);
				if (Context != null) Context.Post(State => Raise(Args), null);
				else Raise(Args);
			}) { IsBackground = true, Name = "AutoUpdater check" };
			Worker.Start();
		}

		private static void Raise(UpdateInfoEventArgs Args)
		{
			CheckForUpdateEventHandler Handler = CheckForUpdateEvent;
			if (Handler != null) Handler(Args);
		}

		/// <summary>The versions compared, or null when the XML cannot be had or holds no version.</summary>
		internal static UpdateInfoEventArgs Check(string AppCast, Version Installed)
		{
			string Xml;
			try
			{
				using (var Client = new WebClient())
					Xml = Client.DownloadString(AppCast);
			}
			catch (WebException) { return null; }
			catch (NotSupportedException) { return null; }
			try
			{
				XDocument Document = XDocument.Parse(Xml);
				XElement VersionElement = null, UrlElement = null;
				foreach (XElement Element in Document.Descendants())
				{
					if (VersionElement == null && Element.Name.LocalName == "version") VersionElement = Element;
					if (UrlElement == null && Element.Name.LocalName == "url") UrlElement = Element;
				}
				Version Offered;
				if (VersionElement == null || !Version.TryParse(VersionElement.Value.Trim(), out Offered)) return null;
				return new UpdateInfoEventArgs
				{
					CurrentVersion = Offered,
					InstalledVersion = Installed,
					IsUpdateAvailable = Offered > Installed,
					DownloadURL = UrlElement != null ? UrlElement.Value.Trim() : null,
				};
			}
			catch (System.Xml.XmlException) { return null; }
		}

		/// <summary>Downloads nothing here: returns false, so the caller keeps running.</summary>
		public static bool DownloadUpdate(UpdateInfoEventArgs args)
		{
			return false;
		}
	}
}
