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
			outputSettings.UserData = Convert.ToBoolean(args[3]);
			outputSettings.ImageQuality = Convert.ToBoolean(args[4]);
			outputSettings.OutputFolder = Convert.ToBoolean(args[5]);
			outputSettings.FileName = args[6];
			OutputSettings outputSettings2 = outputSettings;
			string base64EncodedData = args[7];
			outputSettings2.ScannedImageLastPath = XDocument.Load(Base64Decode(base64EncodedData)).ToString();
			outputSettings2.TransferToAllUserProfile();
			outputSettings2.SaveSettingsToFile(EnvironmentSettings.DefaultFixedSettingsLocation);
			Environment.Exit(0);
		}
		catch (Exception content)
		{
			Console.WriteLine(content);
			Environment.Exit(-1);
		}
	}

	private static string Base64Decode(string base64EncodedData)
	{
		byte[] s = Convert.FromBase64String(base64EncodedData);
		return Encoding.UTF8.GetString(s);
	}
}
