/*
 * Keeps the main window's geometry, splitter positions, list column widths and sort state, the
 * result filters and the defaults for new posts and scans as public fields. XmlSerializer writes
 * these fields as elements under a GUIConfig root. Load reads an instance from config/gui.cfg, and
 * Save writes the current one back to the same file.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace cPostWatcher
{
	/// <summary>
	/// The window's layout, the result filters and the defaults for new posts and scans,
	/// kept in config/gui.cfg.
	/// </summary>
	[XmlRoot("GUIConfig")]
	public class cGUICfg
	{
		public const string file_path = "config/gui.cfg";

		public FormWindowState windowState = FormWindowState.Normal;
		public int mainTop = 0;
		public int mainLeft = 0;
		public int mainWidth = 1000;
		public int mainHeight = 700;
		public int splHorizontalPosition = 200;
		public int splVerticalPosition = 200;

		public string[] wordFilterItems = new string[0];
		public string wordFilterActive = "";
		public int filterPartsMin = 0;
		public int filterPartMax = 0;
		public long filterSize = 0;
		public int filterSizeMoreLess = 0;
		public bool filterShowNew = false;

		public int[] jobListColumnSize = { 300, 60, 200, 90, 150, 130 };
		public int jobListSortColumn = 0;
		public bool jobListSortOrder = true;
		public int[] postListColumnSize = { 300, 200, 80, 90, 150, 130 };
		public int postListSortColumn = 0;
		public bool postListSortOrder = true;

		public string default_download_path = "./download/";
		public bool add_postname_to_download_path = true;

		public bool verify_one_message_post_online = false;
		public bool keep_posts_with_attachment_only = true;
		/// <summary>
		/// Stored as the int value of Scan.AttachmentControl rather than as the enum.
		/// frmGeneralConfig casts when it reads and writes this field, and any other int read from
		/// the file is kept as it is.
		/// </summary>
		public int attachment_control = (int)Scan.AttachmentControl.Smart;

		/// <summary>
		/// One instance, created once when the class is first used, is shared by Load and Save.
		/// </summary>
		public static XmlSerializer serializer = new XmlSerializer(typeof(cGUICfg));

		/// <summary>
		/// Null when the file is missing or unreadable.
		/// </summary>
		public static cGUICfg Load()
		{
			cGUICfg cfg = null;
			XmlTextReader textReader = null;
			try {
				textReader = new XmlTextReader(file_path);
				// With no resolver, the reader fetches no external DTD or entity that the file may
				// reference.
				textReader.XmlResolver = null;
				cfg = (cGUICfg) serializer.Deserialize(textReader);
			} catch (Exception ex) {
				Trace.WriteLine (ex.ToString());
			} finally {
				if (textReader != null) textReader.Close();
			}
			return cfg;
		}

		public void Save()
		{
			XmlTextWriter textWriter = null;
			try {
				// Creates or overwrites the file in the system's default ANSI encoding. Failures,
				// such as a missing config folder, are only traced, so the caller cannot tell that
				// nothing was written.
				textWriter = new XmlTextWriter (file_path, Encoding.Default);
				textWriter.Formatting = Formatting.Indented;
				serializer.Serialize(textWriter, this);
			} catch (Exception ex) {
				Trace.WriteLine (ex.ToString());
			} finally {
				if (textWriter != null) textWriter.Close();
			}
		}
	}
}
