namespace E2LinkAndLogger
{
	public class frmPreferences : System.Windows.Forms.Form
	{
		public frmPreferences(int i, ref UserPreferences p)
		{
		}
	}
}
