/*
 * Sorts a WinForms ListView by one column's subitem text. ListViewTextSort fetches both items'
 * text for the column and handles empty values, then passes non-empty pairs to the overridable
 * OnCompare, where the subclasses compare as case-insensitive text, dates, integers or doubles.
 * ListViewSort maps each column index to a comparer type, creates that type by reflection with the
 * current column and direction, and installs it as the list's ListViewItemSorter.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace cPostWatcher {

  #region ListViewTextSort class hierarchy

  /// <summary>
  /// This class is an implementation of the 'IComparer' interface.
  /// </summary>
  public class ListViewTextSort : IComparer {
    private int m_column;
    private bool m_ascending;

    public ListViewTextSort(int column, bool ascending) {
      m_column = column;
      m_ascending = ascending;
    }

    #region IComparer Members

    public int Compare(object lhs, object rhs) {
      ListViewItem left = lhs as ListViewItem;
      ListViewItem right = rhs as ListViewItem;
      // Null or non-ListViewItem arguments compare as equal.
      if (left == null || right == null) {
        return 0;
      }

      ListViewItem.ListViewSubItemCollection leftSubItems = left.SubItems;
      ListViewItem.ListViewSubItemCollection rightSubItems = right.SubItems;

      // An item with no subitem at the column (for example, column 3 on an item with 2 subitems)
      // is treated as having empty text.
      string lhsstr = (leftSubItems.Count > m_column)
          ? leftSubItems[m_column].Text : string.Empty;
      string rhsstr = (rightSubItems.Count > m_column)
          ? rightSubItems[m_column].Text : string.Empty;

      int ret = 0;
      // Empty text never reaches OnCompare, so the parsing subclasses only see non-empty strings,
      // and CompareTo sorts empty values before any non-empty text.
      if (lhsstr.Length == 0 || rhsstr.Length == 0) {
        ret = lhsstr.CompareTo(rhsstr);
      } else {
        ret = OnCompare(lhsstr, rhsstr);
      }

      // Descending order negates the result after OnCompare, so 1 becomes -1.
      if (!m_ascending) {
        ret = -ret;
      }
      return ret;
    }

    #endregion

    #region Overridables

    /// <summary>
    /// Override to provide type-specific comparison. The base class implmenetation just
    /// does a string 'between' comparison on two values.
    /// </summary>
    protected virtual int OnCompare(string lhs, string rhs) {
      return string.Compare(lhs, rhs, false);
    }

    #endregion
  }

  public class ListViewTextCaseInsensitiveSort : ListViewTextSort {
    public ListViewTextCaseInsensitiveSort(int column, bool ascending)
        : base(column, ascending) {}

    protected override int OnCompare(string lhs, string rhs) {
      return string.Compare(lhs, rhs, true);
    }
  }

  public class ListViewDateSort : ListViewTextSort {
    public ListViewDateSort(int column, bool ascending)
        : base(column, ascending) {}

    protected override int OnCompare(string lhs, string rhs) {
      // Text that DateTime.Parse cannot read as a date makes it throw during the sort.
      return DateTime.Parse(lhs).CompareTo(DateTime.Parse(rhs));
    }
  }

  public class ListViewIntegerSort : ListViewTextSort {
    public ListViewIntegerSort(int column, bool ascending)
        : base(column, ascending) {}

    protected override int OnCompare(string lhs, string rhs) {
      long l = long.Parse(lhs);
      long r = long.Parse(rhs);
      // Compares the values instead of returning l - r, so a subtraction never has to fit in an
      // int.
      return (l == r) ? 0 : ((l > r) ? 1 : -1);
    }
  }

  public class ListViewFloatSort : ListViewTextSort {
    public ListViewFloatSort(int column, bool ascending)
        : base(column, ascending) {}

    protected override int OnCompare(string lhs, string rhs) {
      double diff = double.Parse(lhs) - double.Parse(rhs);
      // Uses the sign of the difference rather than casting it, so a gap of 0.3 still gives 1
      // instead of truncating to 0.
      return (diff > 0 ? 1 : (diff < 0 ? -1 : 0));
    }
  }
  #endregion


  #region ListViewSort class

  public class ListViewSort {
    #region private data members

    private int m_column;
    private bool m_ascending;
    private ListView m_list;
    /// <summary>
    /// Indexed by column number. Each entry must derive from ListViewTextSort and have an (int,
    /// bool) constructor, or the cast or Activator call in Sort fails.
    /// </summary>
    private Type[] m_comparers;

    #endregion

    #region ctors

    public ListViewSort(ListView list) {
      // -1 means no column has been sorted yet.
      m_column = -1;
      m_ascending = true;
      m_list = list;
    }

    public ListViewSort() {
      m_column = -1;
      m_ascending = true;
      m_list = null;
    }

    #endregion

    #region public properties

    public ListView list {
      get { return m_list; }
      set { m_list = value; }
    }

    public Type[] comparers {
      get { return m_comparers; }
      set { m_comparers = value; }
    }

    #endregion

    #region public methods

    public void Sort() {
      // Falls back to column 0 when no column has been chosen, keeps the current direction and
      // does not check list for null, unlike Sort(int).
      m_column = m_column >= 0 ? m_column : 0;
      Type comparerType = m_comparers[m_column];
      ListViewTextSort tsort = (ListViewTextSort) Activator.CreateInstance(comparerType, new object[] {m_column, m_ascending});
      m_list.ListViewItemSorter = tsort;
    }

    public void Sort(int column) {
      if (list == null) {
        return;
      }
      // The index is checked against comparers, not against the list's columns.
      if (column < 0 || column >= m_comparers.Length) {
        throw new IndexOutOfRangeException();
      }
      // Choosing a new column starts it ascending, while choosing the same column again flips the
      // direction.
      if (column != m_column) {
        m_column = column;
        m_ascending = true;
      } else {
        m_ascending = !m_ascending;
      }
      Type comparerType = m_comparers[m_column];
      ListViewTextSort tsort = (ListViewTextSort) Activator.CreateInstance(comparerType, new object[] {m_column, m_ascending});
      m_list.ListViewItemSorter = tsort;
    }

    public int column {
      get { return m_column; }
      set { m_column = value; }
    }

    public bool ascending {
      get { return m_ascending; }
      set { m_ascending = value; }
    }
    #endregion
  }
  #endregion

}
