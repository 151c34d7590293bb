/*
 * Registers a filter named "Large Than Filter". It overrides no filter method, so each call
 * returns the base class's false.
 */
using System;
using System.Reflection;
namespace Internet.NNTP.Client
{
	public class cLargeThanFilter : cFilter
	{
    public cLargeThanFilter()
    {
      name = "Large Than Filter";
    }

		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
