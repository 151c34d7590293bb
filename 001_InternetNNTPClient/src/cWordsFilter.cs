using System;
using System.Reflection;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cWordsFilter.
	/// </summary>
	  public class cWordsFilter : cFilter
    {
      
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
