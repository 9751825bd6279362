/*
 * S3ObjectData holds the metadata of one S3 object as plain strings and derives the file name from
 * its path. AWSConnection bundles what is needed to reach a bucket (region, bucket name, keys,
 * service URL) along with a list of S3ObjectData. Credentials and Config build new SDK objects
 * from the current property values on every read, returning null when a value they need is empty,
 * so callers must check for null before creating a client.
 */
using System.Windows;

using GraphicsHelper;
using System;
using System.Collections.Generic;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Runtime;
using Security;
using System.Linq;

namespace LibraryManager.Utilities
{
		public class S3ObjectData
		{
				#region Properties
				#region Publics
				
				public S3Object S3Object
				{
						get { return _S3Object; }
						set { _S3Object = value; }
				}

				public string FileSize
				{
						get { return _FileSize; }
						set { _FileSize = value; }
				}

				public string FilePath
				{
						get { return _FilePath; }
						set { _FilePath = value; }
				}
			
				/// <summary>
				/// Splits FilePath on '/' and returns the last segment: "LIBRARY/XML/a.xml" gives
				/// "a.xml", a path with no slash returns itself, and a path ending in '/' gives an
				/// empty string. Split returns at least one element, so the count check passes for
				/// any non-empty path.
				/// </summary>
				public string FileName
				{
						get
						{
								if (FilePath != string.Empty)
								{
										string[] pathSplit = FilePath.Split('/');

										if (pathSplit.Count() >= 1)
										{
												return pathSplit.Last();
										}
								}
								return string.Empty;
						}
				}

				public string LastModified
				{
						get { return _LastModified; }
						set { _LastModified = value; }
				}

				#endregion
				#region Privates

				private S3Object _S3Object = new S3Object();
				/// <summary>
				/// Size is kept as text, defaulting to "0".
				/// </summary>
				private string _FileSize = "0";
				private string _FilePath = string.Empty;
				private string _FileName = string.Empty;
				private string _LastModified = string.Empty;
				#endregion
				#endregion
		}
		public class AWSConnection
		{
				#region Properties
				#region Publics
				public RegionEndpoint Region { get { return _Region; } set { _Region = value; } }

				public string BucketName { get { return _BucketName; } set { _BucketName = value; } }

				public string AccessKey { get { return _AccessKey; } set { _AccessKey = value; } }
				public string SecretKey { get { return _SecretKey; } set { _SecretKey = value; } }

				public List<S3ObjectData> S3Objects { get { return _S3Objects; } set { _S3Objects = value; } }

				public string ServiceURL { get { return _ServiceURL; } set { _ServiceURL = value; } }
				#endregion
				#region Privates
				private RegionEndpoint _Region = RegionEndpoint.USWest2;
				private string _BucketName = "sample-asset-store";
				/// <summary>
				/// Both keys are decrypted in field initializers, which run on every new
				/// AWSConnection, so any decryption failure is thrown from the constructor.
				/// </summary>
				private  string _AccessKey = Crypto.Decrypt(DataStructures.S3.accessKey, SQL.salt);
				private string _SecretKey = Crypto.Decrypt(DataStructures.S3.secretKey, SQL.salt);
				private List<S3ObjectData> _S3Objects = new List<S3ObjectData>();

				private string _ServiceURL = "https://s3.amazonaws.com";
				#endregion
				#region Readonly
				/// <summary>
				/// Returns a new BasicAWSCredentials on each read, or null if either key is empty.
				/// </summary>
				public BasicAWSCredentials Credentials
				{
						get
						{
								if (AccessKey != string.Empty && SecretKey != string.Empty)
										return new BasicAWSCredentials(AccessKey, SecretKey);
								else
										return null;
						}
				}
				/// <summary>
				/// Returns null when Region is null or ServiceURL is empty; otherwise returns a
				/// fresh config built from both.
				/// </summary>
				public AmazonS3Config Config
				{
						get
						{
								if (Region != null && ServiceURL != string.Empty)
								{
										return new AmazonS3Config() 
										{
												RegionEndpoint = Region, 
												ServiceURL = ServiceURL
										};
								}
								else
										return null;
						}
				}
				#endregion
				#region ModelProperties

				#endregion
				#endregion
		}
}
