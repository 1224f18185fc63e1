namespace HeightmapEditor
{
	using System.Windows.Forms;

	public class MessageFilter : IMessageFilter
	{
		public bool PreFilterMessage(ref Message m) 
		{
			// filter the WM_KEYDOWN for special keys
			if (m.Msg == 0x100) // WM_KEYDOWN 
			{
				// Arrow keys (Left, Up, Right, Down) are swallowed here so the form never sees
				// them as key-down messages.
				if (m.WParam.ToInt32() >= (int)Keys.Left && m.WParam.ToInt32() <= (int)Keys.Down)
				{
					// intercept this one
					return true;
				}
			}
			// if it doesn't match our conditions, just return false
			return false;
		}
	}
}
