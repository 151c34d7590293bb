namespace cPostWatcher
{
 /// <summary>
 /// Mutable progress record with one field per counter; no member keeps the counts consistent with
 /// each other, so callers own any relation such as parts_done not exceeding parts_total.
 /// </summary>
 public class progressReport
 {
  #region fields

  string _name;
  object _tag;

  /// <summary>
  /// Has Downloaded, NotFound and aborted states that the two smaller State enums lack; values do
  /// not convert between these enums by name.
  /// </summary>
  public enum State
  {
   Created,
   InQueue,
   InProgress,
   Downloaded,
   Done,
   Error,
   NotFound,
   Aborted
  }
  /// <summary>
  /// Not set in the constructor, so a new report starts as Created, the first member.
  /// </summary>
  State _state;

  /// <summary>
  /// Zero means no total is known yet, so any ratio against it must guard against dividing by zero.
  /// </summary>
  int _parts_total = 0;


  int _parts_detected = 0;
  int _parts_error = 0;
  int _parts_not_found = 0;
  /// <summary>
  /// Sizes are held as int, so totals above int.MaxValue overflow.
  /// </summary>
  int _size_total = 0;


  /// <summary>
  /// Counts parts received whether or not they are usable, so it can exceed parts_done.
  /// </summary>
  int _parts_downloaded = 0;

  int _parts_done = 0;
  int _size_done = 0;
  int _parts_failed = 0;
  #endregion
  #region constructor
  /// <summary>
  /// basic constructor
  /// </summary>
  public progressReport()
  {
   
  }
  #endregion
  #region properties

  /// <summary>
  /// name of this progress's parent, usually a message-id but can also be a filename
  /// </summary>
  public string name { get { return _name; } set { _name = value; } }
  /// <summary>
  /// optional reference, which can be for example a cPost, a cArticle or a cFullMessage
  /// </summary>
  public object tag { get { return _tag; } set { _tag = value; } }
  /// <summary>
  /// state of the download
  /// </summary>
  public State state { get { return _state; } set { _state = value; } }
  /// <summary>
  /// total number of parts expected (from storeage or as detected on download)
  /// </summary>
  public int parts_total { get { return _parts_total; } set { _parts_total = value; } }
  /// <summary>
  /// number of recuring parts detected
  /// </summary>
  public int parts_detected { get { return _parts_detected; } set { _parts_detected = value; } }
  /// <summary>
  /// number of recuring parts with downloading error
  /// </summary>
  public int parts_error { get { return _parts_error; } set { _parts_error = value; } }
  /// <summary>
  /// number of recuring parts which could not be found on search
  /// </summary>
  public int parts_not_found { get { return _parts_not_found; } set { _parts_not_found = value; } }
  /// <summary>
  /// total size of the parts that have been downloaded 
  /// </summary>
  public int size_total { get { return _size_total; } set { _size_total = value; } }
  /// <summary>
  /// number of recuring parts downloaded ( which can be bad or corrupted)
  /// </summary>
  public int parts_downloaded { get { return _parts_downloaded; } set { _parts_downloaded = value; } }
  /// <summary>
  /// number of recurring parts correctly downloaded
  /// </summary>
  public int parts_done { get { return _parts_done; } set { _parts_done = value; } }
  /// <summary>
  /// size (infexact) of the total articles done for the recurring parts
  /// </summary>
  public int size_done { get { return _size_done; } set { _size_done = value; } }
  /// <summary>
  /// number of recurring parts wich could not be repaired
  /// </summary>
  public int parts_failed { get { return _parts_failed; } set { _parts_failed = value; } }
  #endregion

 }

}
