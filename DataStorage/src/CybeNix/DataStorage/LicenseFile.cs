/*
 * Saves a license string to a text file at BWApp.LicenseFilePath and reads it back. WriteLicense
 * writes three header lines, then a fourth line placing the license right after LICENSE_TAG amid
 * fixed text, time values and random numbers; ReadLicense depends on that exact line order.
 */
using System;
using System.IO;


namespace CybeNix.DataStorage
{
    public class LicenseFile
    {
        public const Int16 ACTUAL_VERSION=100;

        public const string LICENSE_TAG = "-'-,-@";


        public static void WriteLicense(string license)
        {
            try
            {
                FileStream fs = new FileStream(BWApp.LicenseFilePath, FileMode.Create);
                TextWriter tw = new StreamWriter(fs);

                Random rd = new Random();

                tw.WriteLine();
                tw.WriteLine(BWApp.ProductName + ", Version=" + BWApp.ProductVersionShortString);
                tw.WriteLine("License file");
                // Each Random.Next(10000, 100000000) gives 5 to 8 digits, so the text before the
                // tag changes length; the reader locates the tag instead of using an offset.
                tw.WriteLine("-'_-'@#?15487965845265875848" + System.DateTime.Now.Millisecond + "[#è]-_',-4568" +
                    System.DateTime.Now.Second + "8498498-_'-@" + rd.Next(10000, 100000000) + "-è=--^" + rd.Next(10000, 100000000) +
                    "9849846-°-,*65468" + rd.Next(10000, 100000000) + "-;.-#" + rd.Next(10000, 100000000) + "864984-',-§98498498" + rd.Next(10000, 100000000) +
                    LICENSE_TAG + license + "-_-'à&%è" + System.DateTime.Now.Second + "68498654984987498-.--'?6549887" + rd.Next(10000, 100000000) +
                    "-.:-{" + rd.Next(10000, 100000000) + "6549849");
                tw.Close();
                fs.Close();

                BWApp.GrantAllUsersFullControl(BWApp.LicenseFilePath);
            }
            catch (Exception)
            {
               throw;
            }
        }

        public static string ReadLicense()
        {
            try
            {
                FileStream fs = new FileStream(BWApp.LicenseFilePath, FileMode.Open);
                using (TextReader tr = new StreamReader(fs))
                {
                    tr.ReadLine();
                    string sTemp = tr.ReadLine();
                    tr.ReadLine();
                    string sLine = tr.ReadLine();

                    // Takes exactly validLicenseLength characters after the tag, so a license of
                    // another length comes back cut short or with trailing filler.
                    string btmp = sLine.Substring(sLine.IndexOf(LICENSE_TAG) + LICENSE_TAG.Length, BWlic.LicenseManager.validLicenseLength);


                    return btmp;
                }
            }
            catch (Exception)
            {
                // A missing file or any parse failure returns an empty string instead of throwing.
                return "";
            }
        }
    }
}
