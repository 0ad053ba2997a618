/*
 * Declares a class with no fields or behavior, only a default constructor.
 */
using System.Windows.Forms;

namespace SelvaLix
{
    public class HearingAidConfig
    {
		public HearingAidConfig()
		{
		}
    }
}
