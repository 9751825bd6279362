/*
 * Static design-tab helpers: folding one pricing item's freight override into running freight,
 * mounds and price-subtraction totals, loading a ground texture from disk, and downloading a
 * library file over SFTP or from S3. The freight method holds no state, so callers pass each
 * call's returned totals and item log into the next call.
 */
using Amazon.Runtime;
using Amazon.S3;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using MessageBox = System.Windows.Forms.MessageBox;
using AWS = LibraryManager.Utilities.AWS;
using AWSConnection = LibraryManager.Utilities.AWSConnection;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        static bool readonlyTb = false;
        /// <summary>
        /// Decrypted once, when the class's static fields are first initialized.
        /// </summary>
        public static string _Salt = Utilities.Security.Decrypt("ENCRYPTED_SALT_PLACEHOLDER", "DECRYPTION_KEY_PLACEHOLDER");
        static Dictionary<string, AXItems> _AXItemsDictionary = new Dictionary<string, AXItems>();
        static Dictionary<string, AXCustomer> _AXCustomersDictionary = new Dictionary<string, AXCustomer>();

        /// <summary>
        /// FreightOverride must be non-null, because every branch calls Contains on it.
        /// </summary>
        public static (double, double, double, string) FactorCustomFreight3(PlayDesignerPricingExt pdp, string PartNumber, string DistAbbrev, string DistAccountNum, string state, double freightOverrideTotal, double moundsTotal, string factoredItems, double priceToSubtractFromTotal)
        {

            // Any "M" in the override marks a mounds item, whatever else the string holds.
            if (!pdp.FreightOverride.Contains("M"))
            {

                if (pdp.FreightOverride.Contains("+"))
                {
                    double freightIncrease;

                    // A value that fails to parse leaves 0, so it adds nothing but is still
                    // logged; "+12" adds 12.
                    double.TryParse(pdp.FreightOverride.Replace("+", ""), out freightIncrease);

                    freightOverrideTotal += freightIncrease;

                    factoredItems += $"[{PartNumber}] {pdp.Name} [{freightIncrease}]\n";

                }
                else if (pdp.FreightOverride.Contains("-"))
                {
                    double freightDecrease;
                    double.TryParse(pdp.FreightOverride.Replace("-", ""), out freightDecrease);

                    // The amount left after removing "-" is subtracted, but the log shows it
                    // unsigned: "-7" logs [7].
                    freightOverrideTotal -= freightDecrease;

                    factoredItems += $"[{PartNumber}] {pdp.Name} [{freightDecrease}]\n";

                }
                else if (pdp.FreightOverride != "0")
                {
                    double freightOverride;
                    double.TryParse(pdp.FreightOverride, out freightOverride);

                    freightOverrideTotal += freightOverride;
                    // Only a fixed override also adds the item's price to the subtraction total;
                    // "25" adds 25 to freight and pdp.Price to the subtraction total.
                    priceToSubtractFromTotal += pdp.Price;

                    factoredItems += $"[{PartNumber}] {pdp.Name} [{freightOverride}]\n";
                }
            }
            else if (pdp.FreightOverride.Contains("M"))
            {
                // A mounds item counts its price toward mounds and removes it from the main total.
                moundsTotal += pdp.Price;
                priceToSubtractFromTotal += pdp.Price;

                factoredItems += $"[{PartNumber}] {pdp.Name} Mounds Total: {pdp.Price}\n";
            }

            return (freightOverrideTotal, moundsTotal, priceToSubtractFromTotal, factoredItems);
        }
        public static BitmapImage GetGroundTexture(string TexturePath, string textureName)
        {
            string bsdf = string.Empty;

            try
            {
                DiffuseMaterial textureMat = new DiffuseMaterial();
                ImageBrush textureBrush = new ImageBrush();

                string TextureBasePath = TexturePath;


                // Path and name are joined with no separator, so TexturePath must end in one;
                // braces in the name make string.Format throw, which ends in null.
                bsdf = TextureBasePath + string.Format(textureName);

                if (File.Exists(bsdf))
                {

                    // A relative path fails the absolute Uri and, like a missing file, yields
                    // null.
                    return new BitmapImage(new Uri(bsdf, UriKind.Absolute)); ;
                }

            }
            catch (Exception)
            {
            }

            return null;
        }

        public static async Task<bool> DownloadLibraryComponent(MainWindow mw, string filename, string remotepath, string destination, ServerType st)
        {
            if (st == ServerType.SFTP)
            {

                string fuDC = mw.PlayDesignerConfigSettings.LIBRARY_SFTP_Username;
                string fpDC = mw.PlayDesignerConfigSettings.LIBRARY_SFTP_Password;
                // Only the host is decrypted, with the configured salt; the username and password
                // are used as stored.
                string host = PlayDesigner.Utilities.Security.Decrypt(mw.PlayDesignerConfigSettings.SFTP_Host, mw.PlayDesignerConfigSettings.Salt);
                int port = 22;

                SFTPCredentials creds = new SFTPCredentials { Host = host, Port = port, UserName = fuDC, Password = fpDC };

                bool success = SFTPTransfer.SFTPDownloadFile(creds, filename, remotepath, destination);

                return success;

            }
            else if (st == ServerType.S3)
            {

                AWSConnection connection = new AWSConnection { BucketName = "example-library-bucket", Region = Amazon.RegionEndpoint.USEast1 };

                // Drops the first character of remotepath to form the key: "/lib/" plus "a.obj"
                // gives "lib/a.obj"; an empty remotepath throws.
                string fileToDownload = remotepath.Substring(1, remotepath.Length - 1) + filename;

                AmazonS3Client s3Client = new AmazonS3Client(connection.Credentials, connection.Region);

                await AWS.S3DownloadFileAsync(s3Client, "example-library-bucket", fileToDownload, destination + filename);

                // Reached only if the download did not throw; S3 errors propagate to the caller.
                return true;

            }//end S3

            return false;
        }
    }
}
