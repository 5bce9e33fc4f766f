namespace E2LinkAndLogger
{
	public class frmViewerEditor : System.Windows.Forms.Form
	{
		public frmViewerEditor(int i, ref UserPreferences p)
		{
		}
	}
}
