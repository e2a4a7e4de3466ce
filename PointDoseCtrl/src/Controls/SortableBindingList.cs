using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace PointDoseCtrl.Controls
{
  /// <summary>
  /// A BindingList that a bound DataGridView can sort by any property of T (DataGridView.Sort and
  /// header clicks go through ApplySortCore).
  /// </summary>
  public class SortableBindingList<T> : BindingList<T>
  {
    private bool _isSorted;
    private PropertyDescriptor _sortProperty;
    private ListSortDirection _sortDirection;

    protected override bool SupportsSortingCore { get { return true; } }
    protected override bool IsSortedCore { get { return _isSorted; } }
    protected override PropertyDescriptor SortPropertyCore { get { return _sortProperty; } }
    protected override ListSortDirection SortDirectionCore { get { return _sortDirection; } }

    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
    {
      var items = Items as List<T>;
      if (null == items) return;

      var sign = ListSortDirection.Ascending == direction ? 1 : -1;
      // List<T>.Sort is not stable; the index breaks ties so equal values keep their order.
      var indexed = new List<KeyValuePair<T, int>>();
      for (var i = 0; i < items.Count; i++) indexed.Add(new KeyValuePair<T, int>(items[i], i));
      indexed.Sort((a, b) =>
      {
        var compared = Comparer.Default.Compare(prop.GetValue(a.Key), prop.GetValue(b.Key));
        return 0 != compared ? sign * compared : a.Value.CompareTo(b.Value);
      });
      for (var i = 0; i < items.Count; i++) items[i] = indexed[i].Key;

      _sortProperty = prop;
      _sortDirection = direction;
      _isSorted = true;
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    protected override void RemoveSortCore()
    {
      _isSorted = false;
      _sortProperty = null;
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }
  }
}
