using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cPostFilter.
	/// </summary>
	public class cPostFilter : cFilter
	{
    BririVik.ASCIICodec codec;
    public cPostFilter()
    {
      name = "Post Filter";
    }
    /// <summary>
    /// Groups the full messages (in_value) into posts, added to param: by the attachment name
    /// before its first dot ("abc" for "abc.part01.rar"), which becomes the post's file name. A
    /// message without an attachment name goes by its subject, or is left out when attachmentOnly
    /// (out_value). A post found with a verified attachment has its messages checked on that name,
    /// and those that do not fit make one more post.
    /// </summary>
    public override bool filter(object in_value, object param, object out_value)
    {
      ArrayList posts = (ArrayList)param;
      ArrayList grouped = new ArrayList();
      Hashtable by_name = new Hashtable();
      cPost parser = new cPost();
      foreach(cFullMessage fm in (ArrayList)in_value)
      {
        string key = fm.attachment_name;
        if(key.Length > 0)
          key = parser.parse_for_filename(key) ?? key;
        else if((bool)out_value)
          continue;
        else
          key = fm.subject;
        cPost post = (cPost)by_name[key];
        if(post == null)
        {
          post = new cPost();
          if(fm.attachment_name.Length > 0)
            post.file_name = key;
          by_name.Add(key, post);
          grouped.Add(post);
        }
        post.add(fm);
      }
      foreach(cPost post in grouped)
      {
        posts.Add(post);
        cPost rest = verify_post_on_attachment(post);
        if(rest != null)
          posts.Add(rest);
      }
      return posts.Count > 0;
    }
    /// <summary>
    /// Takes the file name from the first message with a verified attachment. Messages whose
    /// subject does not contain that name are moved out of the post into a new post, which is
    /// returned. Returns null when nothing was found or nothing was moved.
    /// </summary>
    private cPost verify_post_on_attachment(cPost post)
    {
      IDictionaryEnumerator ide = post.message_table.GetEnumerator();
      cFullMessage fm = null;
      cPost temp_post = null;
      bool found = false;
      if(ide.MoveNext()) do
      {
        fm = (cFullMessage)ide.Value;
        if(fm != null && fm.IsAttachmentVerified())
        {
          found = true;
          break;
        }
      }
      while(ide.MoveNext());

      if(!found)
        return null;
      
      if(fm.attachment_name == null || fm.attachment_name.Length == 0)
        return null;

      string post_filename = post.parse_for_filename(fm.attachment_name);
      if(post_filename == null || post_filename.Length == 0)
        return null;

      post.setFileNameVerified(true);

      ide = post.message_table.GetEnumerator();
      if(ide.MoveNext()) do
      {
        fm = (cFullMessage)ide.Value;

        // A message whose attachment name already starts with the post file name needs no change.
        if(fm.attachment_name.IndexOf(post_filename) == 0)
          continue;

        string file_name = find_name(post_filename, fm.subject);
        if(file_name != null && file_name.Length > 0)
        {
          fm.attachment_name = file_name;
          continue;
        }
        if(temp_post == null)
          temp_post = new cPost();
        temp_post.add(fm);

      }
      while(ide.MoveNext());

      // Messages are removed only after the enumeration ends, because changing the table while
      // enumerating it would break the enumerator.
      if(temp_post != null)
      {
        ide = temp_post.message_table.GetEnumerator();
        if(ide.MoveNext()) do
        {
          post.message_table.Remove(((cFullMessage)(ide.Value)).id);
        }
        while(ide.MoveNext());
      }
      return temp_post;
    }
    /// <summary>
    /// Cuts out of the subject the file name together with any characters that follow it up to the
    /// next separator. For example, "abc" in "x abc.part1 y" gives "abc.part1".
    /// </summary>
    private string find_name(string filename, string subject)
    {
      if(filename != null && subject != null && 
        subject.IndexOf(filename) >= 0)
      {
        int ndx1 = subject.IndexOf(filename);
        int ndx2 = subject.IndexOfAny("`~!@#$%^&*)_+-=}]|\\'\"?/>,\n\t ".ToCharArray(),
          filename.Length + ndx1);
        string res;
        if(ndx1 < ndx2)
          res = subject.Substring(ndx1, ndx2 - ndx1);
        else
          res = subject.Substring(ndx1);
        return res;
      }
      return null;
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
