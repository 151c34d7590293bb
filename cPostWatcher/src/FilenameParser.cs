namespace cPostWatcher
{
	/// <summary>
	/// Finds an attachment's file name in a post's subject.
	/// </summary>
	public class FilenameParser
	{
		/// <summary>
		/// A guess without a known name: the quoted text when it holds a dot, else the first
		/// word with a dot inside; null when there is none.
		/// </summary>
		public string Parse(string subject)
		{
			if (subject == null) return null;
			string[] quoted = subject.Split('"');
			if (quoted.Length > 2 && quoted[1].IndexOf('.') > 0) return quoted[1];
			foreach (string word in subject.Split(' ', '\t'))
			{
				string name = word.Trim('[', ']', '(', ')', '<', '>', '\'', ',', ':');
				if (name.IndexOf('.') > 0 && name.LastIndexOf('.') < name.Length - 1) return name;
			}
			return null;
		}

		/// <summary>
		/// The file name that starts with keyword in the subject, as the smart scan finds it.
		/// </summary>
		public string StartWithParse(string subject, string keyword)
		{
			return Scan.findFileNameByPostName(keyword, subject);
		}
	}
}
