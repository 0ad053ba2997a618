using System;
using System.Collections;
using System.Windows.Forms;
	
/// <summary>
/// This class is an implementation of the 'IComparer' interface.
/// </summary>
public class ListViewColumnSorter : IComparer
{
	/// <summary>
	/// Specifies the column to be sorted
	/// </summary>
	private int ColumnToSort;
	/// <summary>
	/// Specifies the order in which to sort (i.e. 'Ascending').
	/// </summary>
	private SortOrder OrderOfSort;
	/// <summary>
	/// When true, Compare first tries to read both cells as Int32 and orders them numerically. If
	/// either cell fails to parse, that pair is compared as case-insensitive text instead.
	/// </summary>
	public bool bInteger;
	/// <summary>
	/// Case insensitive comparer object
	/// </summary>
	private CaseInsensitiveComparer ObjectCompare;
		
	/// <summary>
	/// Class constructor.  Initializes various elements
	/// </summary>
	public ListViewColumnSorter()
	{
		// Initialize the column to '0'
		ColumnToSort = 0;
			
		// Initialize the sort order to 'none'
		OrderOfSort = SortOrder.None;
			
		// Initialize the CaseInsensitiveComparer object
		ObjectCompare = new CaseInsensitiveComparer();
	}
		
	/// <summary>
	/// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
	/// </summary>
	/// <param name="x">First object to be compared</param>
	/// <param name="y">Second object to be compared</param>
	/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
	public int Compare(object x, object y)
	{
		// SortColumn must be a valid subitem index for every item in the list. The SubItems
		// indexer throws otherwise, in both the numeric and the text path.
		int compareResult=0;
		ListViewItem listviewX, listviewY;
		int ix=0, iy=0;
		bool bParsed=false;
			
		// Cast the objects to be compared to ListViewItem objects
		listviewX = (ListViewItem)x;
		// Both arguments must be ListViewItem instances; anything else throws InvalidCastException
		// here.
		listviewY = (ListViewItem)y;

		if(bInteger)
		{
			try
			{
				ix = Int32.Parse(listviewX.SubItems[ColumnToSort].Text);
				iy = Int32.Parse(listviewY.SubItems[ColumnToSort].Text);
				bParsed = true;
			}
			catch(Exception)
			{
				ix = 0;
				iy = 0;
				bParsed = false;
			}
		}
		// Compare the two items
		if(!bParsed)
		compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);
		else
		compareResult = ObjectCompare.Compare(ix, iy);
		// Calculate correct return value based on object comparison
		if (OrderOfSort == SortOrder.Ascending)
		{
			// Ascending sort is selected, return normal result of compare operation
			return compareResult;
		}
		else if (OrderOfSort == SortOrder.Descending)
		{
			// Descending sort is selected, return negative result of compare operation
			return (-compareResult);
		}
		else
		{
			// Return '0' to indicate they are equal
			return 0;
		}
	}
		
	/// <summary>
	/// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
	/// </summary>
	public int SortColumn
	{
		set
		{
			ColumnToSort = value;
		}
		get
		{
			return ColumnToSort;
		}
	}
		
	/// <summary>
	/// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
	/// </summary>
	public SortOrder Order
	{
		set
		{
			OrderOfSort = value;
		}
		get
		{
			return OrderOfSort;
		}
	}

}
