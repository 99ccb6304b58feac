using System;
using System.Windows.Media;
using Wellano.Setup;

namespace SsrsSetup
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			ProductConstants.Initialize("XUDataExtension", typeof(Program).Assembly.GetName().Version, new DrawingImage());
			return SetupRunner.Run(args, () => new SsrsInstallationInfo());
		}
	}
}
