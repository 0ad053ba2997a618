/*
 * Holds the loudness results for one stimulus; SetMin and SetMax each reduce three trial values
 * from arrMin or arrMax to one level and reset index to 0, while Max and Min stay at -1 until
 * then.
 */
using System.Collections;

namespace SelvaLix
{
	public class CLData
	{
		public Stim s;
		public float Max;
		public float Min;
		public float[] arrMin = new float[3];
		public float[] arrMax = new float[3];
		public int index = 0;
		public float[] LevelTable = new float[50];
		public SortedList TestedLevels = new SortedList();
		public ArrayList PastLevels = new ArrayList();
		public int MaxLoudness=45;
		public CLData()
		{
			s=null;
			Max=-1;
			Min=-1;
		}
		public void SetMin()
		{
			Min = GetVal(arrMin);
			index=0;
		}
		public void SetMax()
		{
			Max = GetVal(arrMax);
			index=0;
		}
		public float GetVal(float[] arr)
		{
			// If two of the three values match, that value wins. Otherwise the mean is truncated
			// down to a multiple of 2.5: for 10, 12 and 17 the mean is 13, 13/2.5 gives 5, and the
			// result is 12.5.
			if(arr[0]==arr[1]||arr[0]==arr[2])
				return arr[0];
			else if (arr[1] == arr[2])
				return arr[1];
			else
			{
				double d = arr[0]+arr[1]+arr[2];
				d = d/3;
				int c = (int)(d/2.5);
				return (float)c*2.5f;
			}
		}
		
	}

}
