/*
 * Builds output settings from eight positional command-line arguments, transfers them to the
 * all-users profile and saves them to the fixed settings location. Exit code 0 reports success;
 * any failure, such as a missing argument, bad Base64 or an unreadable XML file, is printed and
 * gives -1.
 */
using ZallaLor.Client.Settings;
using System;
using System.Text;
using System.Xml.Linq;

namespace ZallaLor.Client.AllUserSave;

public class Program
{
	private static void Main(string[] args)
	{
		try
		{
			OutputSettings outputSettings = new OutputSettings();
			outputSettings.UserSettingsPath = args[0];
			outputSettings.ApplicationName = Base64Decode(args[1]);
			outputSettings.Company = Base64Decode(args[2]);
			// Convert.ToBoolean accepts only "True" or "False", in any case; other text throws.
			outputSettings.UserData = Convert.ToBoolean(args[3]);
			outputSettings.ImageQuality = Convert.ToBoolean(args[4]);
			outputSettings.OutputFolder = Convert.ToBoolean(args[5]);
			outputSettings.FileName = args[6];
			// Argument 7 decodes to the location of an XML document, and the document's whole text
			// is stored, not the location.
			outputSettings.ScannedImageLastPath = XDocument.Load(Base64Decode(args[7])).ToString();
			outputSettings.TransferToAllUserProfile();
			outputSettings.SaveSettingsToFile(EnvironmentSettings.DefaultFixedSettingsLocation);
			Environment.Exit(0);
		}
		catch (Exception exception)
		{
			Console.WriteLine(exception);
			Environment.Exit(-1);
		}
	}

	private static string Base64Decode(string base64EncodedData)
	{
		byte[] s = Convert.FromBase64String(base64EncodedData);
		return Encoding.UTF8.GetString(s);
	}
}
