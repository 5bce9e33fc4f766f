namespace E2LinkAndLogger
{
	public class frmNodeTracker : System.Windows.Forms.Form
	{
		public frmNodeTracker(int i, ref UserPreferences p)
		{
		}
	}
}
