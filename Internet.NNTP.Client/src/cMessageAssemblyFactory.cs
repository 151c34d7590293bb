/*
 * Registers a filter named "Message Assembly Factory". It overrides no filter method, so each call
 * returns the base class's false.
 */
using System;
using System.Reflection;

namespace Internet.NNTP.Client 
{
	public class cMessageAssemblyFactory : cFilter
	{
    public cMessageAssemblyFactory()
    {
      name = "Message Assembly Factory";
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
