/*
 * Derives a machine-bound license string from a network adapter's MAC address and checks it
 * against a value stored in the registry. GenerateMacAddress reads the address through WMI,
 * FromMacAddressToPreLicense turns its 12 characters into 24 decimal digits, and
 * FromPreLicenseToLicense folds those digits into a 24-digit license. IsLicensed recomputes this
 * chain on every call and compares the result with what ReadLicenseToRegistryKey returns.
 * WriteLicenseToRegistryKey stores a license under the same key and value name.
 */
using System;
using Microsoft.Win32;
using System.Management;

namespace BWlic
{
	public class LicenseManager
	{
		private string registryPath="SOFTWARE\\CybeNix";
		private string licenseField="lic";
		/// <summary>
		/// Matches the output length of FromPreLicenseToLicense, where each of the 24 positions is
		/// a single digit.
		/// </summary>
		public static readonly int validLicenseLength=24;
		/// <summary>
		/// These three fields hold the most recent values computed by GeneratePreLicense and
		/// GenerateLicense. They are overwritten on each call and are never read back by this
		/// class.
		/// </summary>
		private string macAddress="";
		private string preLicense="";
		private string license="";
		public LicenseManager()
		{
		}
		public string GenerateMacAddress()
		{
			string macAddress = "";
			ManagementObjectSearcher macAginet = null;
			ManagementObjectCollection macAgInetCollection = null;
			macAginet = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");

			macAgInetCollection = macAginet.Get();

			// Every adapter with a non-null address overwrites the previous one, so the last one
			// WMI enumerates wins. If no adapter has an address, the result is an empty string.
			foreach (ManagementObject macAdInetObj in macAgInetCollection)
			{
				if (macAdInetObj["MacAddress"] != null)
				{
					// Removing the colons leaves the 12 characters that FromMacAddressToPreLicense
					// indexes up to position 11.
					macAddress = macAdInetObj["MacAddress"].ToString().Replace(":", "");
				}
			}

			return macAddress;
		}

		public string GeneratePreLicense()
		{
			// Any exception, from the WMI query or from an address shorter than 12 characters, is
			// caught here. In that case a fixed message is returned in place of the digit string.
			try
			{
				macAddress=GenerateMacAddress();
				preLicense=FromMacAddressToPreLicense(macAddress);
			}
			catch (Exception)
			{
				return "Error in generating pre-license number please contact support@vendor.example";
			}
			return preLicense;
		}


		public string GenerateLicense()
		{
			license=FromPreLicenseToLicense(GeneratePreLicense());
			return license;
		}

		public string FromMacAddressToPreLicense(string macAddressTemp)
		{
			string preLicenseTemp="";
			// Scrambles the first 12 characters into a fixed order. Any input shorter than 12
			// characters throws IndexOutOfRangeException.
			string macAddress=""+(macAddressTemp[3])+
				(macAddressTemp[2])+
				(macAddressTemp[10])+
				(macAddressTemp[9])+
				(macAddressTemp[11])+
				(macAddressTemp[5])+
				(macAddressTemp[7])+
				(macAddressTemp[0])+
				(macAddressTemp[1])+
				(macAddressTemp[6])+
				(macAddressTemp[4])+
				(macAddressTemp[8]);
			
			for (int i=0;i<macAddress.Length;i++)
			{
				// The seed is the character's code plus its position. For example, 'A' at position
				// 0 seeds 65 and 'A' at position 1 seeds 66. The same address therefore always
				// yields the same digits.
				Random rnd=new Random(Convert.ToInt16(macAddress[i])+i);
				
				int a=rnd.Next(0,100);
				string aa="";
				
				// Pads values 0 to 9 to two digits, so each character contributes exactly two and
				// 12 characters give 24.
				if (a<10)
				{
					aa="0"+a;
				}
				else
				{
					aa=""+a;
				}

				preLicenseTemp=preLicenseTemp+aa;
			}
			return preLicenseTemp;


		}

		public string FromPreLicenseToLicense(string preLicenseTemp)
		{
			string licenseTemp="";
			
			short[] numbers=new short[]
				{
					(short)0,
					(short)0,
					(short)0,
					(short)0,

					(short)0,
					(short)0,
					(short)0,
					(short)0,

					(short)0,
					(short)0,
					(short)0,
					(short)0,

					(short)0,
					(short)0,
					(short)0,
					(short)0,

					(short)0,
					(short)0,
					(short)0,
					(short)0,

					(short)0,
					(short)0,
					(short)0,
					(short)0
				};

			// Needs at least 24 characters, which are reordered by this fixed index table before
			// the digits are read.
			string preLicenseReOrdered=""+
				(preLicenseTemp[12])+
				(preLicenseTemp[18])+
				(preLicenseTemp[22])+
				(preLicenseTemp[3])+

				(preLicenseTemp[2])+
				(preLicenseTemp[10])+
				(preLicenseTemp[23])+
				(preLicenseTemp[13])+

				(preLicenseTemp[16])+
				(preLicenseTemp[9])+
				(preLicenseTemp[11])+
				(preLicenseTemp[5])+

				(preLicenseTemp[14])+
				(preLicenseTemp[19])+
				(preLicenseTemp[21])+
				(preLicenseTemp[7])+

				(preLicenseTemp[0])+
				(preLicenseTemp[1])+
				(preLicenseTemp[17])+
				(preLicenseTemp[20])+

				(preLicenseTemp[15])+
				(preLicenseTemp[6])+
				(preLicenseTemp[4])+
				(preLicenseTemp[8]);

			for(int i=0;i<numbers.Length;i++)
			{
				// Any character that is not a digit falls to the default case and counts as 0.
				switch(preLicenseReOrdered[i])
				{
					case '0':
						numbers[i]=0;
										

						break;
					case '1':
						numbers[i]=1;
						

						break;
					case '2':
						numbers[i]=2;						
				

						break;
					case '3':

						numbers[i]=3;
				
											

						break;
					case '4':
						numbers[i]=4;
					

						break;
					case '5':
						
						numbers[i]=5;
				

						break;
					case '6':
						numbers[i]=6;
					

						break;
						
					case '7':
						numbers[i]=8;
						

						break;
					case '8':
						numbers[i]=8;
						

						break;
					case '9':
						numbers[i]=9;
						

						break;
					default:
                        numbers[i]=0;
                        break;
				}
			}

			string[] output=new string[]
							{
								"",
								"",
								"",
								"",

								"",
								"",
								"",
								"",

								"",
								"",
								"",
								"",

								"",
								"",
								"",
								"",

								"",
								"",
								"",
								"",

								"",
								"",
								"",
								"",
							};

			// Each position is the integer average of two to four of the numbers, and the division
			// truncates. For example, 3 and 8 give 11/2 = 5. An average of values from 0 to 9
			// stays within 0 to 9, so each output is one character.
			output[0]=Convert.ToString((numbers[0]+numbers[22])/2);
			output[1]=Convert.ToString((numbers[1]+numbers[12]+numbers[13])/3);

			output[2]=Convert.ToString((numbers[15]+numbers[1]+numbers[9]+numbers[8])/4);
			output[3]=Convert.ToString((numbers[11]+numbers[0])/2);

			output[4]=Convert.ToString((numbers[22]+numbers[4]+numbers[8]+numbers[18])/4);
			output[5]=Convert.ToString((numbers[3]+numbers[2]+numbers[9]+numbers[23])/4);

			output[6]=Convert.ToString((numbers[2]+numbers[20]+numbers[10])/3);
			output[7]=Convert.ToString((numbers[12]+numbers[12]+numbers[13])/3);

			output[8]=Convert.ToString((numbers[21]+numbers[23]+numbers[4]+numbers[4])/4);
			output[9]=Convert.ToString((numbers[20]+numbers[14])/2);

			output[10]=Convert.ToString((numbers[4]+numbers[12]+numbers[9]+numbers[15])/4);
			output[11]=Convert.ToString((numbers[5]+numbers[21]+numbers[3])/3);

			output[12]=Convert.ToString((numbers[23]+numbers[2])/2);
			output[13]=Convert.ToString((numbers[9]+numbers[4]+numbers[12])/3);

			output[14]=Convert.ToString((numbers[13]+numbers[19]+numbers[11])/3);
			output[15]=Convert.ToString((numbers[16]+numbers[2])/2);

			output[16]=Convert.ToString((numbers[6]+numbers[13]+numbers[7]+numbers[2])/4);
			output[17]=Convert.ToString((numbers[17]+numbers[11])/2);

			output[18]=Convert.ToString((numbers[19]+numbers[17]+numbers[9])/3);
			output[19]=Convert.ToString((numbers[7]+numbers[20])/2);

			output[20]=Convert.ToString((numbers[14]+numbers[23]+numbers[22])/3);
			output[21]=Convert.ToString((numbers[8]+numbers[13])/2);

			output[22]=Convert.ToString((numbers[18]+numbers[5]+numbers[3]+numbers[8])/4);
			// This position copies one number directly instead of averaging.
			output[23]=Convert.ToString(numbers[10]);

						
			licenseTemp=output[0]+output[1]+output[2]+output[3]+output[4]+
				output[5]+output[6]+output[7]+output[8]+output[9]+
				output[10]+output[11]+output[12]+output[13]+output[14]+
				output[15]+output[16]+output[17]+output[18]+output[19]+
				output[20]+output[21]+output[22]+output[23];
			return licenseTemp;
		}
		public bool WriteLicenseToRegistryKey(string license)
		{
			bool output=true;

			// Opens the key under HKEY_LOCAL_MACHINE, creating it if it is absent. This call sits
			// outside the try block, so an exception here reaches the caller rather than producing
			// false.
			RegistryKey rk=Registry.LocalMachine.CreateSubKey(registryPath);
						
			try
			{
				// A failure to set the value returns false, and the finally block closes the key
				// in both cases.
				rk.SetValue(licenseField,license);
				
			}
			catch
			{
				output=false;
			}
			finally
			{
				rk.Close();
			}

			return output;
		}

		public string ReadLicenseToRegistryKey()
		{
			string license="";

			RegistryKey rk=Registry.LocalMachine.CreateSubKey(registryPath);
						
			try
			{
				// When the value is missing, GetValue returns null and ToString throws. The catch
				// turns that, and any other read failure, into an empty string.
				license=rk.GetValue(licenseField,null).ToString();				
			}
			catch
			{
				license="";
			}
			finally
			{
				rk.Close();
			}

			return license;
		}

		public bool IsLicensed()
		{
			// Uses ordinal string equality, so the stored text must match the license recomputed
			// from the current hardware character for character.
			return (this.ReadLicenseToRegistryKey()==this.GenerateLicense());
		}
	}
}
