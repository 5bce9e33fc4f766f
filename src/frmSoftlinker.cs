namespace E2LinkAndLogger
{
	public class frmSoftlinker : System.Windows.Forms.Form
	{
		public frmSoftlinker(int i, ref UserPreferences p)
		{
		}
	}
}
