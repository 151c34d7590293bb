/*
 * Builds a registry of six filter objects, each stored in a synchronized sorted list under the
 * name its own constructor sets. Callers fetch one filter by that name or take the whole list.
 */
using System.Collections;
namespace Internet.NNTP.Client
{
	public class DistillerFilterContainer
	{
    protected SortedList _filter_list;
    /// <summary>
    /// Filters are keyed by the name each one's constructor gives it.
    /// </summary>
    public DistillerFilterContainer()
    {
      // SortedList.Add throws on a key that is already present, so each filter must give a
      // distinct name for construction to finish.
      _filter_list = SortedList.Synchronized(new SortedList());
      cFilter flt;
      flt = new cLargeThanFilter();
      _filter_list.Add(flt.name, flt);
      flt = new cPostTimeFilter();
      _filter_list.Add(flt.name, flt);
      flt = new cMessageAssemblyFactory();
      _filter_list.Add(flt.name, flt);
      flt = new cFilterAttachmentProbe();
      _filter_list.Add(flt.name, flt);
      flt = new cPostFilter();
      _filter_list.Add(flt.name, flt);
      flt = new cWordsFilter();
      _filter_list.Add(flt.name, flt);
    }
    
    public SortedList filter_list
    {
      get{return _filter_list;}
    }
    
    public cFilter filterByName(string filter_name)
    {
      // A name that is not registered gives -1 here, so the method returns null rather than
      // throwing.
      int indx = _filter_list.IndexOfKey(filter_name);
      if(indx >= 0)
        return (cFilter)_filter_list.GetByIndex(indx) ;
      return null;
    }
	}
}
