using System;
using System.Windows.Forms;

namespace Archives
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			MainForm form = new MainForm();
			if (args.Length > 0)
			{
				form.ImagePath = args[0];
			}
			Application.Run(form);
		}
	}
}
