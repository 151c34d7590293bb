using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cWordsFilter.
	/// </summary>
	  public class cWordsFilter : cFilter
    {
      public cWordsFilter()
      {
        name = "Words Filter";
      }
      /// <summary>
      /// Adds to found (out_value) the posts (in_value) whose subject or file name holds every
      /// keyword of param; keywords are split at blanks, commas and semicolons, case is ignored.
      /// </summary>
      public override bool filter(object in_value, object param, object out_value)
      {
        ArrayList found = (ArrayList)out_value;
        string[] words = ((string)param).ToUpper().Split(" \t,;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        foreach(cPost post in (ArrayList)in_value)
        {
          string text = (post.subject + " " + post.file_name).ToUpper();
          int i = 0;
          while(i < words.Length && text.IndexOf(words[i]) >= 0)
            i++;
          if(i == words.Length)
            found.Add(post);
        }
        return found.Count > 0;
      }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
