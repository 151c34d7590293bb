/*
 * Base class for named filters: the name is stored as a copy and also serves as ToString. Each of
 * the three filter overloads returns false unless a subclass overrides it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cFilter.
	/// </summary>
	public class cFilter
  {
    protected string _name;

    public cFilter()
    {
    }
    public string name            
    {
      get { return _name; }
      // string.Copy throws on null, so a filter's name cannot be set to null.
      set { _name = string.Copy(value); }
    }
    public override string ToString()
    {
      return name;
    }
    public virtual bool filter(object in_value, object param, object out_value)
    {
      return false;
    }
    public virtual bool filter(object in_value, object param)
    {
      return false;
    }
    public virtual bool filter(object in_value)
    {
      return false;
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
  }
}
