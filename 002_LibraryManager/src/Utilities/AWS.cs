/*
 * Wraps Amazon S3 calls for a WPF desktop app. It lists a bucket or a key prefix, paging with
 * continuation tokens, and shows the results either as plain text or as a ListView inside a
 * Helpers.ScrollerMsgBox. In the ListView, each entry's context menu copies, renames or deletes
 * the object. Menu handlers get their data back from Tag properties: the MenuItem Tag holds the
 * S3Object (alone or in a list with its ListViewItem and source dictionary), and the parent
 * ContextMenu Tag holds the dialog. Delete and rename close that dialog, call S3, and then open a
 * fresh listing. Separate methods download (directly or through a pre-signed URL, optionally with
 * a progress window), upload with progress, delete and rename single keys, each building its own
 * AmazonS3Client from an AWSConnection.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LibraryManager.Utilities
{
	/// <summary>
	/// Only static members and no fields, so nothing is shared between calls; each method builds
	/// and configures its own AmazonS3Client from the connection it receives or creates.
	/// </summary>
	public class AWS
	{
		// Gets the Contents of an AWS Directory and Returns an AWSConnection object containing a list of S3Objects
		public static AWSConnection GetS3DirectoryContents(string directoryPath, AWSConnection connection)
		{
			// A null argument is replaced by a fresh AWSConnection so a non-null object can still
			// be returned; whether that object passes the credential check below depends on
			// AWSConnection's own defaults.
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			// Without both Credentials and Config no request is made and the connection comes back
			// unchanged.
			if (connection.Credentials != null && connection.Config != null)
			{
				// One client per call, disposed when the using block ends, including when an
				// exception is caught inside it.
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						// Prefix is a plain string match on keys, so a prefix of "docs" also
						// returns keys under "docs2/" unless the caller includes the trailing
						// slash.
						ListObjectsV2Request request = new ListObjectsV2Request
						{
							BucketName = connection.BucketName,
							Prefix = directoryPath
						};

						ListObjectsV2Response response;
						// S3 returns a limited page of keys per ListObjectsV2 call (1000 by
						// default), so the loop keeps requesting until the response is no longer
						// truncated; comparing with true also ends the loop if the flag is not
						// set.
						do
						{
							// This is the blocking call, so the calling thread (the UI thread if
							// called from WPF) waits for every page.
							response = client.ListObjectsV2(request);

							foreach (var obj in response.S3Objects)
							{
								if (obj != null)
								{
									S3Object s3obj = obj;
									string filename = s3obj.Key;
									// The raw byte count is converted to double and handed to the
									// shared size formatter with 2 as its precision argument; the
									// result is display text only, and the exact size stays on the
									// stored S3Object.
									string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
									// A missing LastModified becomes an empty string; when present
									// it is shown as a short date in the current culture.
									string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;
									S3ObjectData s3objdata = new S3ObjectData { S3Object = s3obj, FilePath = filename, FileSize = filesize, LastModified = lastmodified };
									// Entries are appended to the list already on the connection,
									// so calling this twice with the same connection yields
									// duplicates, and entries gathered before an exception are
									// kept.
									connection.S3Objects.Add(s3objdata);
								}
							}

							// Feeding back NextContinuationToken makes the next request resume
							// after the last key of this page.
							request.ContinuationToken = response.NextContinuationToken;
						} while (response.IsTruncated == true);
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						// Errors are only written to the console; the caller receives whatever
						// entries were collected so far with no indication that listing stopped
						// early.
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}

			// The same instance that was passed in (or the one created above) is returned, now
			// carrying the collected S3ObjectData entries.
			return connection;
		}

		// Gets the Contents of an AWS Bucket and Returns an AWSConnection object containing a list of S3Objects
		public static async Task<AWSConnection> GetAllS3BucketContents(AWSConnection connection)
		{
			if (connection.Credentials != null && connection.Config != null)
			{
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						// No Prefix is set, so every key in the bucket is listed and appended to
						// the connection's S3Objects.
						ListObjectsV2Request request = new ListObjectsV2Request { BucketName = connection.BucketName };
						string resultText = string.Empty;
						ListObjectsV2Response response;
						do
						{
							// Awaiting the async variant lets the UI thread stay responsive
							// between pages, unlike GetS3DirectoryContents.
							response = await client.ListObjectsV2Async(request);

							foreach (var obj in response.S3Objects)
							{
								if (obj != null)
								{
									S3Object s3obj = obj;
									string filename = s3obj.Key;
									string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
									string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;
									S3ObjectData s3objdata = new S3ObjectData { S3Object = s3obj, FilePath = filename, FileSize = filesize, LastModified = lastmodified };
									connection.S3Objects.Add(s3objdata);
								}
							}

							request.ContinuationToken = response.NextContinuationToken;
						} while (response.IsTruncated == true);
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}

			return connection;
		}

		// Lists the Contents of an AWS Bucket
		public static async void ListS3BucketContents(AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			if (connection.Credentials != null && connection.Config != null)
			{
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						ListObjectsV2Request request = new ListObjectsV2Request { BucketName = connection.BucketName };
						// A single request with no continuation loop, so only the first page of
						// keys (at most 1000 by default) is shown; ListAllS3BucketContents pages
						// through everything.
						ListObjectsV2Response response = await client.ListObjectsV2Async(request);
						string resultText = string.Empty;
						foreach (var obj in response.S3Objects)
						{
							if (obj != null)
							{
								S3Object s3obj = obj;
								string filename = s3obj.Key;
								string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
								string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;
								// Each key becomes one text line "key size (date)"; zero-byte
								// folder markers are listed like files.
								resultText += string.Format("{0} {1} ({2})\n", filename, filesize, lastmodified);
							}
						}

						// The dialog title is just the bucket name and the body is the accumulated
						// text in Courier New, so columns line up only as far as key lengths
						// allow.
						Helpers.ScrollerMsgBox smb = new Helpers.ScrollerMsgBox(resultText, string.Format("{0}", connection.BucketName), 800, 400, "Courier New", MessageBoxButton.OK, false);
						smb.ShowDialog();
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}
		}

		// Lists the complete Contents of an AWS Bucket
		public static async void ListAllS3BucketContents(AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			if (connection.Credentials != null && connection.Config != null)
			{
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						// Same text listing as ListS3BucketContents but paged to the end of the
						// bucket and using " --- " between key and size.
						ListObjectsV2Request request = new ListObjectsV2Request { BucketName = connection.BucketName };
						string resultText = string.Empty;
						ListObjectsV2Response response;
						do
						{
							response = await client.ListObjectsV2Async(request);

							foreach (var obj in response.S3Objects)
							{
								if (obj != null)
								{
									S3Object s3obj = obj;
									string filename = s3obj.Key;
									string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
									string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;
									resultText += string.Format("{0} --- {1} ({2})\n", filename, filesize, lastmodified);
								}
							}

							request.ContinuationToken = response.NextContinuationToken;
						} while (response.IsTruncated == true);
						// The dialog is opened only after every page has been read, so on a large
						// bucket nothing appears until listing completes; an exception before this
						// point means no dialog at all.
						Helpers.ScrollerMsgBox smb = new Helpers.ScrollerMsgBox(resultText, string.Format("{0}", connection.BucketName), 800, 400, "Courier New", MessageBoxButton.OK, false);
						smb.ShowDialog();
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Text listing of one prefix, paged to completion; the title is "bucket/prefix", e.g.
		/// "media/photos" for prefix "photos".
		/// </summary>
		public static async void ListS3DirectoryContents(string directoryPath, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			if (connection.Credentials != null && connection.Config != null)
			{
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						ListObjectsV2Request request = new ListObjectsV2Request
						{
							BucketName = connection.BucketName,
							Prefix = directoryPath
						};
						string resultText = string.Empty;
						ListObjectsV2Response response;
						do
						{
							response = await client.ListObjectsV2Async(request);

							foreach (var obj in response.S3Objects)
							{
								if (obj != null)
								{
									S3Object s3obj = obj;
									string filename = s3obj.Key;
									string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
									string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;
									resultText += string.Format("{0} {1} ({2})\n", filename, filesize, lastmodified);
								}
							}

							request.ContinuationToken = response.NextContinuationToken;
						} while (response.IsTruncated == true);

						Helpers.ScrollerMsgBox smb = new Helpers.ScrollerMsgBox(resultText, string.Format("{0}/{1}", connection.BucketName, directoryPath), 800, 400, "Courier New", MessageBoxButton.OK, false);
						smb.ShowDialog();
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Interactive listing of one prefix: each object becomes a ListViewItem whose text box
		/// carries a context menu for Copy Filename, Rename File and Delete File. The dialog is
		/// created before the items so each ContextMenu can hold a reference to it, letting the
		/// rename and delete handlers close it before they refresh the view.
		/// </summary>
		public static async void ListViewS3DirectoryContents(string directoryPath, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			ListView ObjectListView = new ListView();

			// Prepare the Scrollable MessageBox that is shown once the contents are retrieved
			string title = string.Format("{0}/{1}", connection.BucketName, directoryPath);
			// Created up front but shown only after all pages load; if the credential check fails
			// or listing throws, it is never shown.
			Helpers.ScrollerMsgBox smb = new Helpers.ScrollerMsgBox(ObjectListView, title, 800, 400, "Courier New", MessageBoxButton.OK, false);

			if (connection.Credentials != null && connection.Config != null)
			{
				using (var client = new AmazonS3Client(connection.Credentials, connection.Config))
				{
					try
					{
						ListObjectsV2Request request = new ListObjectsV2Request
						{
							BucketName = connection.BucketName,
							Prefix = directoryPath
						};

						ListObjectsV2Response response;
						do
						{
							response = await client.ListObjectsV2Async(request);

							foreach (var obj in response.S3Objects)
							{
								if (obj != null)
								{
									// The ListViewItem is created first because the rename and
									// delete menu tags below carry a reference to it.
									ListViewItem lvi = new ListViewItem() { HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(0), Height = 26 };
									S3Object s3obj = obj;
									string filename = s3obj.Key;
									string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(s3obj.Size), 2);
									string lastmodified = s3obj.LastModified.HasValue ? s3obj.LastModified.Value.ToShortDateString() : string.Empty;

									StackPanel lviStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 26 };
									string tbContent = string.Empty;
									// Only non-empty objects whose key does not end in "/" get
									// size and date; for example "photos/" shows as just
									// "photos/", while "photos/a.jpg" of 2048 bytes shows its key,
									// formatted size and date.
									if (s3obj.Size > 0 && !filename.EndsWith("/"))
									{
										tbContent = string.Format("{0} {1} ({2})\n", filename, filesize, lastmodified);
									}
									else
									{
										tbContent = string.Format("{0}\n", filename);
									}
									// Weight depends only on size, so empty files are bold like
									// folder markers, while a non-empty key ending in "/" is
									// normal weight yet shows the key alone.
									TextBox tb = new TextBox() { Text = tbContent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, FontWeight = s3obj.Size > 0 ? FontWeights.Normal : FontWeights.DemiBold, BorderThickness = new Thickness(0), Background = Brushes.Transparent, Height = 26 };
									lviStack.Children.Add(tb);
									// The ContextMenu Tag holds the dialog; handlers reach it
									// through the clicked MenuItem's Parent.
									ContextMenu cmAWSDirectory = new ContextMenu() { Tag = smb };
									// This tag is the bare S3Object, which is the shape
									// CopyFilenameMenuItem_Click checks for.
									MenuItem mnuRenameAWSFile = new MenuItem { Header = "Copy Filename", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = s3obj };
									mnuRenameAWSFile.Click += CopyFilenameMenuItem_Click;

									cmAWSDirectory.Items.Add(mnuRenameAWSFile);
									// The tag is a list with the S3Object at index 0 and the
									// ListViewItem at index 1; RenameMenuItem_Click reads only
									// index 0.
									MenuItem mnuRenameAWSDirectory = new MenuItem { Header = "Rename File", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = new List<Object> { s3obj, lvi } };
									mnuRenameAWSDirectory.Click += RenameMenuItem_Click;

									cmAWSDirectory.Items.Add(mnuRenameAWSDirectory);
									// Same two-element tag shape; DeleteMenuItem_Click reads index
									// 0 and never needs a third element, unlike the thumbs delete
									// handler.
									MenuItem mnuDeleteAWSFile = new MenuItem { Header = "Delete File", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = new List<Object> { s3obj, lvi } };
									mnuDeleteAWSFile.Click += DeleteMenuItem_Click;

									cmAWSDirectory.Items.Add(mnuDeleteAWSFile);
									// The menu is attached to the TextBox, not the ListViewItem,
									// so a right-click must land on the text to open it.
									tb.ContextMenu = cmAWSDirectory;

									lvi.Content = lviStack;
									ObjectListView.Items.Add(lvi);
								}
							}

							request.ContinuationToken = response.NextContinuationToken;
						} while (response.IsTruncated == true);

						// Now activate the prepared MesssageBox containing the list of files, etc.
						smb.ShowDialog();
					}
					catch (AmazonS3Exception amazonS3Exception)
					{
						System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
					}
					catch (Exception e)
					{
						System.Console.WriteLine("Exception: " + e.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Builds the same interactive list as ListViewS3DirectoryContents, but from an in-memory
		/// dictionary of dictionaries of S3Objects instead of querying S3, and runs synchronously.
		/// Items appear in dictionary enumeration order, outer then inner, and the delete entries
		/// also carry the dictionary so handlers can remove items from it and rebuild this view.
		/// </summary>
		public static void ListViewS3DictionaryContents(Dictionary<string, Dictionary<string, S3Object>> S3Dictionary, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			ListView ObjectListView = new ListView();

			// Prepare the Scrollable MessageBox that is shown once the list is filled
			string title = string.Format("{0}", connection.BucketName);
			Helpers.ScrollerMsgBox smb = new Helpers.ScrollerMsgBox(ObjectListView, title, 800, 400, "Courier New", MessageBoxButton.OK, false);
			try
			{
				// The caller's dictionary is read directly; the delete handlers change it only
				// after closing this dialog, then call this method again with the reduced
				// dictionary.
				foreach (var innerDictionary in S3Dictionary.Values)
				{
					foreach (var obj in innerDictionary.Values)
					{
						// Unlike the directory view, the ListViewItem Tag also stores the
						// S3Object.
						ListViewItem lvi = new ListViewItem() { HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(0), Height = 26, Tag = obj };
						string filename = obj.Key;
						string filesize = Utilities.GetFormattedFileSizeFromDouble(Convert.ToDouble(obj.Size), 2);
						string lastmodified = obj.LastModified.HasValue ? obj.LastModified.Value.ToShortDateString() : string.Empty;

						StackPanel lviStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 26 };
						string tbContent = string.Empty;
						if (obj.Size > 0 && !filename.EndsWith("/"))
						{
							tbContent = string.Format("{0} {1} ({2})\n", filename, filesize, lastmodified);
						}
						else
						{
							tbContent = string.Format("{0}\n", filename);
						}
						TextBox tb = new TextBox() { Text = tbContent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, FontWeight = obj.Size > 0 ? FontWeights.Normal : FontWeights.DemiBold, BorderThickness = new Thickness(0), Background = Brushes.Transparent, Height = 26 };
						lviStack.Children.Add(tb);
						ContextMenu cmAWSDirectory = new ContextMenu() { Tag = smb };
						MenuItem mnuRenameAWSFile = new MenuItem { Header = "Copy Filename", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = obj };
						mnuRenameAWSFile.Click += CopyFilenameMenuItem_Click;

						cmAWSDirectory.Items.Add(mnuRenameAWSFile);
						MenuItem mnuRenameAWSDirectory = new MenuItem { Header = "Rename File", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = new List<Object> { obj, lvi } };
						mnuRenameAWSDirectory.Click += RenameMenuItem_Click;

						cmAWSDirectory.Items.Add(mnuRenameAWSDirectory);
						// Third element is the shared dictionary; DeleteThumbsMenuItem_Click
						// removes the object from it so the refreshed list omits it without
						// querying S3 again.
						MenuItem mnuDeleteAWSFile = new MenuItem { Header = "Delete File", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = new List<Object> { obj, lvi, S3Dictionary } };
						mnuDeleteAWSFile.Click += DeleteThumbsMenuItem_Click;

						cmAWSDirectory.Items.Add(mnuDeleteAWSFile);
						// Same tag shape as the single delete; the handler ignores which row was
						// clicked beyond passing its S3Object along and deletes every object in
						// the dictionary.
						MenuItem mnuDeleteAllAWSFile = new MenuItem { Header = "Delete All Files", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, Tag = new List<Object> { obj, lvi, S3Dictionary } };
						mnuDeleteAllAWSFile.Click += DeleteAllThumbsMenuItem_Click;

						cmAWSDirectory.Items.Add(mnuDeleteAllAWSFile);
						tb.ContextMenu = cmAWSDirectory;

						lvi.Content = lviStack;
						ObjectListView.Items.Add(lvi);
					}
				}

				// Now activate the prepared MesssageBox containing the list of files, etc.
				smb.ShowDialog();
			}
			catch (AmazonS3Exception amazonS3Exception)
			{
				System.Console.WriteLine("S3 error occurred. Exception: " + amazonS3Exception.ToString());
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception: " + e.ToString());
			}
		}

		/// <summary>
		/// Copies the full key, prefix included (e.g. "photos/2020/a.jpg"), as text; clicks whose
		/// tag is not an S3Object do nothing.
		/// </summary>
		private static void CopyFilenameMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem && (sender as MenuItem).Tag is not null && (sender as MenuItem).Tag is S3Object)
			{
				S3Object s3obj = (sender as MenuItem).Tag as S3Object;
				Clipboard.SetData(DataFormats.Text, s3obj.Key);
			}
		}

		/// <summary>
		/// Deletes one dictionary entry from S3 and from the dictionary, then reopens the
		/// dictionary view. The connection is built here with a fixed bucket and the us-east-1
		/// region instead of coming from the caller; Credentials are not set on it here.
		/// </summary>
		public static async void DeleteS3ThumbFiles(Dictionary<string, Dictionary<string, S3Object>> S3Dictionary, S3Object s3obj, Helpers.ScrollerMsgBox smb, bool confirmDelete)
		{
			if (s3obj is not null)
			{
				AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				// The answer defaults to Yes, so confirmDelete false skips the prompt entirely;
				// DeleteThumbsMenuItem_Click passes false.
				MessageBoxResult confirm = MessageBoxResult.Yes;
				if (confirmDelete)
				{
					confirm = MessageBox.Show($"Delete the file {s3obj.Key}\nfrom the S3 Bucket {connection.BucketName}?", "Delete Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
				}
				if (confirm == MessageBoxResult.Yes)
				{
					// The old dialog closes before the await so its now stale list cannot be used
					// while the delete is in progress.
					smb.Close();
					// confirmMb true makes DeleteFileFromS3Bucket show a success box; it reports
					// its own errors and does not rethrow, so the steps below run whether or not
					// S3 accepted the delete.
					await DeleteFileFromS3Bucket(s3obj.Key, connection, true);
					string newKey = s3obj.Key.Substring(0, Math.Max(0, s3obj.Key.Length - filename.Length - 1));
					// Removing the entry locally is what keeps it out of the rebuilt list, since
					// that list comes from the dictionary and not from S3.
					DeleteS3Object(s3obj, S3Dictionary);
					// Opens a new dialog over the reduced dictionary, which also uses the
					// fixed-bucket connection for its title.
					ListViewS3DictionaryContents(S3Dictionary, connection);
				}
			}
		}

		/// <summary>
		/// Deletes every object in the dictionary from S3, one awaited request at a time, then
		/// clears them from the dictionary and reopens the now normally empty view. An empty
		/// dictionary does nothing, and no dialog is closed.
		/// </summary>
		public static async void DeleteAllS3ThumbFiles(Dictionary<string, Dictionary<string, S3Object>> S3Dictionary, S3Object s3obj, Helpers.ScrollerMsgBox smb, bool confirmDelete)
		{
			AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
			List<S3Object> ObjectsToDelete = new List<S3Object>();
			if (S3Dictionary.Count > 0)
			{
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				MessageBoxResult confirm = MessageBoxResult.Yes;
				if (confirmDelete)
				{

					// The prompt appears only when confirmDelete is true; the menu handler passes
					// false, so no confirmation is asked before a bulk delete.
					confirm = MessageBox.Show($"Delete the all Thumbs.db files from the S3 Bucket {connection.BucketName}?", "Delete All Files", MessageBoxButton.YesNo, MessageBoxImage.Question);
				}
				if (confirm == MessageBoxResult.Yes)
				{
					smb.Close();
					List<KeyValuePair<string, Dictionary<string, S3Object>>> S3List = S3Dictionary.ToList(); // Make a copy of S3Dictionary to iterate thru whilst we change the original
					foreach (var outerEntry in S3List)
					{
						string outerKey = outerEntry.Key;
						var innerDictionary = outerEntry.Value;

						foreach (var innerKey in innerDictionary.Values) 
						{
							// Requests run sequentially, and with confirmMb true each successful
							// delete shows its own message box, so N objects produce N boxes.
							await DeleteFileFromS3Bucket(innerKey.Key, connection, true);
							ObjectsToDelete.Add(innerKey);
						}
					}
					// Removal happens after all S3 calls; since every inner value was collected,
					// every inner dictionary empties and its outer key is dropped.
					DeleteS3Objects(ObjectsToDelete, S3Dictionary);
					ListViewS3DictionaryContents(S3Dictionary, connection);
				}
			}
		}

		/// <summary>
		/// Same as the overload above, but it has no dialog to close and its prompt title is
		/// "Delete File".
		/// </summary>
		public static async void DeleteS3ThumbFiles(Dictionary<string, Dictionary<string, S3Object>> S3Dictionary, S3Object s3obj, bool confirmDelete)
		{
			if (s3obj is not null)
			{
				AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				MessageBoxResult confirm = MessageBoxResult.Yes;
				if (confirmDelete)
				{
					confirm = MessageBox.Show($"Delete the file {s3obj.Key}\nfrom the S3 Bucket {connection.BucketName}?", "Delete File", MessageBoxButton.YesNo, MessageBoxImage.Question);
				}
				if (confirm == MessageBoxResult.Yes)
				{
					await DeleteFileFromS3Bucket(s3obj.Key, connection, true);
					string newKey = s3obj.Key.Substring(0, Math.Max(0, s3obj.Key.Length - filename.Length - 1));
					DeleteS3Object(s3obj, S3Dictionary);
					ListViewS3DictionaryContents(S3Dictionary, connection);
				}
			}
		}

		/// <summary>
		/// Deletes one key and then reopens the interactive directory view on the key's parent
		/// prefix, using the fixed bucket and region connection.
		/// </summary>
		private static async void DeleteS3File(S3Object s3obj, Helpers.ScrollerMsgBox smb, bool confirmDelete)
		{
			if (s3obj is not null)
			{
				AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				MessageBoxResult confirm = MessageBoxResult.Yes;
				if (confirmDelete)
				{
					confirm = MessageBox.Show($"Delete the file {s3obj.Key}\nfrom the S3 Bucket {connection.BucketName}?", "Delete Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
				}
				if (confirm == MessageBoxResult.Yes)
				{
					smb.Close();
					await DeleteFileFromS3Bucket(s3obj.Key, connection, true);
					// Strips the last segment and its slash: "photos/2020/a.jpg" (17 chars,
					// filename 5) gives 17-5-1=11, i.e. "photos/2020"; a top-level "a.jpg" gives
					// -1, clamped to 0, so the whole bucket is listed.
					string newKey = s3obj.Key.Substring(0, Math.Max(0, s3obj.Key.Length - filename.Length - 1));
					// The prefix has no trailing slash, so keys under sibling prefixes such as
					// "photos/2020x/" appear in the refreshed view too.
					ListViewS3DirectoryContents(newKey, connection);
				}
			}
		}

		/// <summary>
		/// Unpacks the two-element tag from ListViewS3DirectoryContents and the dialog from the
		/// ContextMenu Tag; if any part has another shape, the click is ignored. Deletion then asks
		/// for confirmation.
		/// </summary>
		private static void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem && (sender as MenuItem).Tag is not null && (sender as MenuItem).Tag is List<Object>)
			{
				List<object> myList = (sender as MenuItem).Tag as List<object>;
				if (myList[0] is S3Object)
				{
					if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu)
					{
						ContextMenu cmTLIDir = (sender as MenuItem).Parent as ContextMenu;
						if (cmTLIDir.Tag is Helpers.ScrollerMsgBox)
						{
							Helpers.ScrollerMsgBox smb = cmTLIDir.Tag as Helpers.ScrollerMsgBox;
							S3Object s3obj = myList[0] as S3Object;
							DeleteS3File(s3obj, smb, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Expects the three-element tag built by ListViewS3DictionaryContents; indexing element 2
		/// needs at least three entries. If element 2 is not the dictionary, an empty one is used,
		/// so only the S3 delete has any effect.
		/// </summary>
		private static void DeleteThumbsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem && (sender as MenuItem).Tag is not null && (sender as MenuItem).Tag is List<Object>)
			{
				Dictionary<string, Dictionary<string, S3Object>> S3Dictionary = new Dictionary<string, Dictionary<string, S3Object>>();
				List<object> myList = (sender as MenuItem).Tag as List<object>;
				if (myList[0] is S3Object)
				{
					if (myList[2] is Dictionary<string, Dictionary<string, S3Object>>)
						S3Dictionary = myList[2] as Dictionary<string, Dictionary<string, S3Object>>;

					if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu)
					{
						ContextMenu cmTLIDir = (sender as MenuItem).Parent as ContextMenu;
						if (cmTLIDir.Tag is Helpers.ScrollerMsgBox)
						{
							Helpers.ScrollerMsgBox smb = cmTLIDir.Tag as Helpers.ScrollerMsgBox;
							S3Object s3obj = myList[0] as S3Object;
							// Passes false, so the object is deleted without a confirmation
							// prompt.
							DeleteS3ThumbFiles(S3Dictionary, s3obj, smb, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Handler for Delete All Files; unlike the single-delete handler, it does nothing at all
		/// unless element 2 is the dictionary.
		/// </summary>
		private static void DeleteAllThumbsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem && (sender as MenuItem).Tag is not null && (sender as MenuItem).Tag is List<Object>)
			{
				Dictionary<string, Dictionary<string, S3Object>> S3Dictionary = new Dictionary<string, Dictionary<string, S3Object>>();
				List<object> myList = (sender as MenuItem).Tag as List<object>;
				if (myList[0] is S3Object)
				{
					if (myList[2] is Dictionary<string, Dictionary<string, S3Object>>)
					{
						S3Dictionary = myList[2] as Dictionary<string, Dictionary<string, S3Object>>;
						if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu)
						{
							ContextMenu cmTLIDir = (sender as MenuItem).Parent as ContextMenu;
							if (cmTLIDir.Tag is Helpers.ScrollerMsgBox)
							{
								Helpers.ScrollerMsgBox smb = cmTLIDir.Tag as Helpers.ScrollerMsgBox;
								S3Object s3obj = myList[0] as S3Object;
								DeleteAllS3ThumbFiles(S3Dictionary, s3obj, smb, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the inner dictionary holding this S3Object, removes its entry and drops the outer
		/// key once the inner dictionary is empty. Matching uses the object's equality, which finds
		/// the same instance placed in the menu tag. Only the first match is removed before
		/// returning.
		/// </summary>
		private static void DeleteS3Object(S3Object objectToDelete, Dictionary<string, Dictionary<string, S3Object>> S3Dictionary)
		{
			// ToList takes a snapshot so the outer key can be removed from S3Dictionary without
			// breaking the enumeration.
			foreach (var outerEntry in S3Dictionary.ToList())
			{
				string outerKey = outerEntry.Key;
				var innerDictionary = outerEntry.Value;

				// Check if the innerDictionary contains the objectToDelete
				if (innerDictionary.ContainsValue(objectToDelete))
				{
					// Find and remove the innerKey associated with the objectToDelete
					string innerKey = innerDictionary.FirstOrDefault(x => x.Value == objectToDelete).Key;
					innerDictionary.Remove(innerKey);

					// If the innerDictionary is empty after removal, remove it from S3Dictionary
					if (innerDictionary.Count == 0)
					{
						S3Dictionary.Remove(outerKey);
					}

					Console.WriteLine($"Deleted object with key '{innerKey}' from bucket '{outerKey}'.");
					return; // Stop once the object is deleted
				}
			}

			Console.WriteLine("Object not found in the S3Dictionary.");
		}

		/// <summary>
		/// Bulk form of DeleteS3Object: for each object it scans all outer entries and does not
		/// stop at the first hit, so an object held in several inner dictionaries is removed from
		/// each. The cost is objects times outer entries.
		/// </summary>
		private static void DeleteS3Objects(List<S3Object> objectsToDelete, Dictionary<string, Dictionary<string, S3Object>> S3Dictionary)
		{
			foreach (var objectToDelete in objectsToDelete)
			{
				foreach (var outerEntry in S3Dictionary.ToList())
				{
					string outerKey = outerEntry.Key;
					var innerDictionary = outerEntry.Value;

					// Check if the innerDictionary contains the objectToDelete
					if (innerDictionary.ContainsValue(objectToDelete))
					{
						// Find and remove the innerKey associated with the objectToDelete
						string innerKey = innerDictionary.FirstOrDefault(x => x.Value == objectToDelete).Key;
						innerDictionary.Remove(innerKey);

						// If the innerDictionary is empty after removal, remove it from S3Dictionary
						if (innerDictionary.Count == 0)
						{
							S3Dictionary.Remove(outerKey);
						}

						Console.WriteLine($"Deleted object with key '{innerKey}' from bucket '{outerKey}'.");
					}
				}
			}
			if (objectsToDelete.Count == 0)
			{
				Console.WriteLine("No objects provided to delete.");
			}
		}

		/// <summary>
		/// Prompts for a new key, then renames by copy and delete, and reopens the directory view
		/// on the original key's parent prefix. An object moved to another prefix therefore no
		/// longer appears in the refreshed list.
		/// </summary>
		private static async void RenameS3File(S3Object s3obj, Helpers.ScrollerMsgBox smb)
		{
			if (s3obj is not null)
			{
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				List<PlayDesigner.Data_Structures.FieldType> Fields = new List<PlayDesigner.Data_Structures.FieldType>
				{
					new PlayDesigner.Data_Structures.FieldType { Name = "OldKey", Description = "Old Key", FieldWidth = 400, Value = s3obj.Key},
					new PlayDesigner.Data_Structures.FieldType { Name = "NewKey", Description = "New Key", FieldWidth = 400, Value = ""},
				};
				// Field values are read back by Name ("OldKey", "NewKey"), so those names must
				// match the lookups below.
				Helpers.UserPromptWindow upw = new Helpers.UserPromptWindow("Rename File", Fields, false, true);
				upw.ShowDialog();
				// Cancel, or an empty old or new key, leaves everything untouched, including the
				// open dialog.
				if (!upw.Cancel && upw.Fields["OldKey"].Value != string.Empty && upw.Fields["NewKey"].Value != string.Empty)
				{
					// The key used for the copy is the value read back from the prompt, not
					// s3obj.Key, so an edited old key is what gets renamed.
					string oldkey = upw.Fields["OldKey"].Value;
					string newkey = upw.Fields["NewKey"].Value;
					string directoryContents = string.Empty;
					AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
					// The dialog closes before the S3 calls so its stale list cannot be used
					// during the rename.
					smb.Close();
					// RenameFileInS3Bucket shows its own success or error box and does not
					// rethrow, so the refresh below runs either way.
					await RenameFileInS3Bucket(oldkey, newkey, connection);
					string newKey = s3obj.Key.Substring(0, Math.Max(0, s3obj.Key.Length - filename.Length - 1));
					ListViewS3DirectoryContents(newKey, connection);
				}
			}
		}

		/// <summary>
		/// Same flow as the overload above but without a dialog to close.
		/// </summary>
		private static async void RenameS3File(S3Object s3obj)
		{
			if (s3obj is not null)
			{
				List<string> splitter = s3obj.Key.Split('/').ToList();
				string filename = splitter.Last().Trim();
				List<PlayDesigner.Data_Structures.FieldType> Fields = new List<PlayDesigner.Data_Structures.FieldType>
				{
					new PlayDesigner.Data_Structures.FieldType { Name = "OldKey", Description = "Old Key", FieldWidth = 400, Value = s3obj.Key},
					new PlayDesigner.Data_Structures.FieldType { Name = "NewKey", Description = "New Key", FieldWidth = 400, Value = ""},
				};
				Helpers.UserPromptWindow upw = new Helpers.UserPromptWindow("Rename File", Fields, false, true);
				upw.ShowDialog();
				if (!upw.Cancel && upw.Fields["OldKey"].Value != string.Empty && upw.Fields["NewKey"].Value != string.Empty)
				{
					string oldkey = upw.Fields["OldKey"].Value;
					string newkey = upw.Fields["NewKey"].Value;
					string directoryContents = string.Empty;
					AWSConnection connection = new AWSConnection() { BucketName = "example-media-bucket", Region = RegionEndpoint.USEast1 };
					await RenameFileInS3Bucket(oldkey, newkey, connection);
					string newKey = s3obj.Key.Substring(0, Math.Max(0, s3obj.Key.Length - filename.Length - 1));
					ListViewS3DirectoryContents(newKey, connection);
				}
			}
		}

		/// <summary>
		/// Unpacks the S3Object from tag index 0 and the dialog from the ContextMenu Tag, then
		/// starts the rename; mismatched shapes are ignored.
		/// </summary>
		private static void RenameMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem && (sender as MenuItem).Tag is not null && (sender as MenuItem).Tag is List<Object>)
			{
				List<object> myList = (sender as MenuItem).Tag as List<object>;
				if (myList[0] is S3Object)
				{
					if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu)
					{
						ContextMenu cmTLIDir = (sender as MenuItem).Parent as ContextMenu;
						if (cmTLIDir.Tag is Helpers.ScrollerMsgBox)
						{
							Helpers.ScrollerMsgBox smb = cmTLIDir.Tag as Helpers.ScrollerMsgBox;
							S3Object s3obj = myList[0] as S3Object;
							RenameS3File(s3obj, smb);
						}
					}
				}
			}
		}

		/// <summary>
		/// Downloads through a pre-signed URL (default 5-minute expiry) with HttpClient rather than
		/// the S3 client. Reading starts once headers arrive, and the body streams to disk in
		/// 8192-byte chunks. It has no try block, so HTTP and IO errors reach the awaiting caller.
		/// </summary>
		public static async Task S3DownloadFileAsync(AmazonS3Client s3Client, string bucketName, string keyName, string filePath)
		{
			string presignedUrl = await GetPreSignedUrlAsync(s3Client, bucketName, keyName);
			using (var httpClient = new HttpClient())
			using (var response = await httpClient.GetAsync(presignedUrl, HttpCompletionOption.ResponseHeadersRead))
			{
				// A non-success status throws here, before the target file is created or
				// overwritten.
				response.EnsureSuccessStatusCode();

				// ContentLength can be absent; -1 then marks the size as unknown.
				long totalBytes = response.Content.Headers.ContentLength ?? -1;
				long bytesDownloaded = 0;
				int bufferSize = 8192;
				byte[] buffer = new byte[bufferSize];

				using (var contentStream = await response.Content.ReadAsStreamAsync())
				using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize, true))
				{
					int bytesRead;
					while ((bytesRead = await contentStream.ReadAsync(buffer, 0, bufferSize)) > 0)
					{
						await fileStream.WriteAsync(buffer, 0, bytesRead);
						bytesDownloaded += bytesRead;

						// Calculate the progress
						int progress = totalBytes > 0 ? (int)((bytesDownloaded * 100) / totalBytes) : 0;
					}
				}
			}
		}

		/// <summary>
		/// Streams one object straight from GetObjectAsync into a new local file and reports only
		/// to the console. This client is built from Credentials and Region, not the Config used by
		/// the listing methods.
		/// </summary>
		public static async void S3DownloadFile(AWSConnection connection, string keyName, string filePath)
		{
			if (connection is not null)
			{
				AmazonS3Client s3Client = null;
				if (connection.Credentials != null && connection.Region != null)
					s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
				// A null client (missing credentials or region) or an empty bucket name means
				// nothing is attempted and nothing is reported.
				if (s3Client is not null && connection.BucketName != string.Empty)
				{
					try
					{
						var request = new GetObjectRequest
						{
							BucketName = connection.BucketName,
							Key = keyName
						};
						Stopwatch timer1 = new Stopwatch();
						timer1.Start();
						using (var response = await s3Client.GetObjectAsync(request))
						using (var fileStream = File.Create(filePath))
						{
							await response.ResponseStream.CopyToAsync(fileStream);
						}
						timer1.Stop();
						double runtime = Math.Round(timer1.Elapsed.TotalSeconds, 2);
						Console.WriteLine("File downloaded successfully to: " + filePath);
					}
					catch (AmazonS3Exception e)
					{
						Console.WriteLine($"Error encountered: {e.Message}");
					}
					catch (Exception e)
					{
						Console.WriteLine($"Unknown error encountered: {e.Message}");
					}
				}
			}
		}

		/// <summary>
		/// Same download path as S3DownloadFile, but a null connection is replaced, and success is
		/// shown in a message box with the elapsed time.
		/// </summary>
		public static async void DownloadFileFromS3Bucket(string keyName, string filePath, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			AmazonS3Client s3Client = null;
			if (connection.Credentials != null && connection.Region != null)
				s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
			if (s3Client is not null && connection.BucketName != string.Empty)
			{
				try
				{
					var request = new GetObjectRequest
					{
						BucketName = connection.BucketName,
						Key = keyName
					};
					Stopwatch timer1 = new Stopwatch();
					timer1.Start();
					using (var response = await s3Client.GetObjectAsync(request))
					using (var fileStream = File.Create(filePath))
					{
						await response.ResponseStream.CopyToAsync(fileStream);
					}
					timer1.Stop();
					// Elapsed time is rounded to two decimals for display, e.g. 3.14159 seconds
					// shows as 3.14.
					double runtime = Math.Round(timer1.Elapsed.TotalSeconds, 2);
					MessageBox.Show($"File downloaded successfully to:\n{filePath}\nin {runtime} seconds.", "Download Successful");
				}
				catch (AmazonS3Exception e)
				{
					Console.WriteLine($"Error encountered: {e.Message}");
				}
				catch (Exception e)
				{
					Console.WriteLine($"Unknown error encountered: {e.Message}");
				}
			}
		}

		/// <summary>
		/// Creates a pre-signed GET URL valid for duration minutes and only writes it to the
		/// console; nothing is returned to the caller.
		/// </summary>
		public static async void GenerateS3URL(string keyName, int duration, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			AmazonS3Client s3Client = null;
			if (connection.Credentials != null && connection.Region != null)
				s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
			if (s3Client is not null && connection.BucketName != string.Empty)
			{
				try
				{
					string presignedUrl = await GetPreSignedUrlAsync(s3Client, connection.BucketName, keyName, duration);
					Console.WriteLine("Pre-signed URL generated successfully: " + presignedUrl);
				}
				catch (AmazonS3Exception e)
				{
					Console.WriteLine($"Error encountered: {e.Message}");
				}
				catch (Exception e)
				{
					Console.WriteLine($"Unknown error encountered: {e.Message}");
				}
			}
		}

		/// <summary>
		/// Builds a pre-signed GET URL that expires expirationTime minutes from now in UTC; the AWS
		/// SDK signs it locally with the client's credentials, without a network request.
		/// </summary>
		private static async Task<string> GetPreSignedUrlAsync(AmazonS3Client s3Client, string bucketName, string keyName, int expirationTime = 5)
		{
			var request = new GetPreSignedUrlRequest
			{
				BucketName = bucketName,
				Key = keyName,
				Expires = DateTime.UtcNow.AddMinutes(expirationTime)
			};

			// Task.Run moves the signing onto a thread-pool thread so the method can be awaited.
			return await Task.Run(() => s3Client.GetPreSignedURL(request));
		}

		/// <summary>
		/// Fetches the object's metadata first, so a missing key or denied access fails before any
		/// window or file is created. It then shows a topmost, non-modal progress window, streams
		/// the download through DownloadFileWithProgressAsync and closes the window. Errors appear
		/// in message boxes, and the returned Task lets callers wait for completion.
		/// </summary>
		public static async Task DownloadFileFromS3BucketWithProgress(string keyName, string filePath, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			try
			{
				AmazonS3Client s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
				var objectMetadata = await s3Client.GetObjectMetadataAsync(connection.BucketName, keyName);
				long totalBytes = objectMetadata.ContentLength;

				// Create a progress bar control
				ProgressBar progressBar = new ProgressBar
				{
					Minimum = 0,
					Maximum = 100,
					Value = 0
				};

				// Create a new window to host the progress bar
				Window window = new Window
				{
					Content = progressBar,
					Title = "Downloading File",
					Width = 300,
					Height = 90,
					Topmost = true,
					WindowStartupLocation = WindowStartupLocation.CenterScreen
				};

				// Show the progress window
				window.Show();

				await DownloadFileWithProgressAsync(s3Client, connection.BucketName, keyName, filePath, progressBar);

				// Close the progress window
				window.Close();

				MessageBox.Show("File downloaded successfully to:\n" + filePath, "Download Successful");
			}
			catch (AmazonS3Exception e)
			{
				MessageBox.Show("Error encountered: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception e)
			{
				MessageBox.Show("Unknown error encountered: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Same streaming download as S3DownloadFileAsync, plus it pushes an integer percentage to
		/// the progress bar after each chunk.
		/// </summary>
		private static async Task DownloadFileWithProgressAsync(AmazonS3Client s3Client, string bucketName, string keyName, string filePath, ProgressBar progressBar)
		{
			string presignedUrl = await GetPreSignedUrlAsync(s3Client, bucketName, keyName);
			using (var httpClient = new HttpClient())
			using (var response = await httpClient.GetAsync(presignedUrl, HttpCompletionOption.ResponseHeadersRead))
			{
				response.EnsureSuccessStatusCode();

				long totalBytes = response.Content.Headers.ContentLength ?? -1;
				long bytesDownloaded = 0;
				int bufferSize = 8192;
				byte[] buffer = new byte[bufferSize];

				using (var contentStream = await response.Content.ReadAsStreamAsync())
				using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize, true))
				{
					int bytesRead;
					while ((bytesRead = await contentStream.ReadAsync(buffer, 0, bufferSize)) > 0)
					{
						await fileStream.WriteAsync(buffer, 0, bytesRead);
						bytesDownloaded += bytesRead;

						// Calculate and report the progress
						int progress = totalBytes > 0 ? (int)((bytesDownloaded * 100) / totalBytes) : 0;
						// Invoke runs the update on the UI thread, which owns the ProgressBar, and
						// waits until the update is applied before the next read.
						Application.Current.Dispatcher.Invoke(() =>
						{
							progressBar.Value = progress;
						});
					}
				}
			}
		}

		/// <summary>
		/// Uploads a local file under keyName with a topmost progress window, then reports success
		/// or error in message boxes. A missing local file makes FileInfo.Length throw, which the
		/// general catch reports.
		/// </summary>
		public static async Task UploadFileToS3BucketWithProgress(string keyName, string filePath, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			try
			{
				AmazonS3Client s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
				long fileSize = new FileInfo(filePath).Length;

				// Create a progress bar control
				ProgressBar progressBar = new ProgressBar
				{
					Minimum = 0,
					Maximum = 100,
					Value = 0
				};

				// Create a new window to host the progress bar
				Window window = new Window
				{
					Content = progressBar,
					Title = "Uploading File",
					Width = 300,
					Height = 90,
					Topmost = true,
					WindowStartupLocation = WindowStartupLocation.CenterScreen
				};

				// Show the progress window
				window.Show();

				await UploadFileWithProgressAsync(s3Client, connection.BucketName, keyName, filePath, progressBar, fileSize);

				// Close the progress window
				window.Close();

				MessageBox.Show("File uploaded successfully to:\n" + keyName, "Upload Successful");
			}
			catch (AmazonS3Exception e)
			{
				MessageBox.Show("Error encountered: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception e)
			{
				MessageBox.Show("Unknown error encountered: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// TransferUtility chooses between a single and a multipart upload by file size; every
		/// object is stored with the generic application/octet-stream content type.
		/// </summary>
		private static async Task UploadFileWithProgressAsync(AmazonS3Client s3Client, string bucketName, string keyName, string filePath, ProgressBar progressBar, long fileSize)
		{
			var transferUtility = new TransferUtility(s3Client);
			var uploadRequest = new TransferUtilityUploadRequest
			{
				BucketName = bucketName,
				Key = keyName,
				FilePath = filePath,
				ContentType = "application/octet-stream",
			};

			uploadRequest.UploadProgressEvent += (sender, e) =>
			{
				// A zero-byte file would divide by zero, so no progress is reported for it.
				if (fileSize > 0)
				{
					// Progress is a fractional percentage: 5 MB transferred of 20 MB gives 25.0.
					double percentComplete = ((double)e.TransferredBytes / fileSize) * 100;
					// The event can be raised off the UI thread, so the bar update is marshalled
					// through the dispatcher.
					Application.Current.Dispatcher.Invoke(() =>
					{
						progressBar.Value = percentComplete;
					});
				}
			};

			await transferUtility.UploadAsync(uploadRequest);
		}

		/// <summary>
		/// Deletes one key. confirmMb chooses between a success message box and a console line,
		/// while errors always appear in a message box and are not rethrown. S3 also reports
		/// success for a key that does not exist.
		/// </summary>
		public static async Task DeleteFileFromS3Bucket(string keyName, AWSConnection connection, bool confirmMb)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			// The client is built before the try, so a failure constructing it reaches the caller
			// instead of the error boxes.
			AmazonS3Client s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
			try
			{
				var deleteObjectRequest = new DeleteObjectRequest
				{
					BucketName = connection.BucketName,
					Key = keyName
				};

				var result = await s3Client.DeleteObjectAsync(deleteObjectRequest);
				if (confirmMb)
					MessageBox.Show($"File '{keyName}' deleted successfully from bucket '{connection.BucketName}'.", "Delete Successful");
				else
					Console.WriteLine($"File '{keyName}' deleted successfully from bucket '{connection.BucketName}'.");
			}
			catch (AmazonS3Exception e)
			{
				MessageBox.Show($"Error encountered while deleting file: {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception e)
			{
				MessageBox.Show($"Unknown error encountered: {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Renames by copying oldKeyName to newKeyName in the same bucket and then deleting the old
		/// key; the two steps are not atomic. A single CopyObject request is limited by S3 to
		/// objects up to 5 GB.
		/// </summary>
		public static async Task RenameFileInS3Bucket(string oldKeyName, string newKeyName, AWSConnection connection)
		{
			if (connection == null)
			{
				connection = new AWSConnection();
			}
			AmazonS3Client s3Client = new AmazonS3Client(connection.Credentials, connection.Region);
			try
			{
				var copyObjectRequest = new CopyObjectRequest
				{
					SourceBucket = connection.BucketName,
					SourceKey = oldKeyName,
					DestinationBucket = connection.BucketName,
					DestinationKey = newKeyName
				};

				// If the copy throws, the delete below is skipped and the old key stays in place.
				await s3Client.CopyObjectAsync(copyObjectRequest);

				// Delete the old object after copying
				var deleteObjectRequest = new DeleteObjectRequest
				{
					BucketName = connection.BucketName,
					Key = oldKeyName
				};

				// If this delete fails after a successful copy, both the old and new keys exist.
				await s3Client.DeleteObjectAsync(deleteObjectRequest);

				MessageBox.Show($"File renamed from '{oldKeyName}' to '{newKeyName}' successfully in bucket '{connection.BucketName}'.", "Rename Successful");
			}
			catch (AmazonS3Exception e)
			{
				MessageBox.Show($"Error encountered while renaming file: {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception e)
			{
				MessageBox.Show($"Unknown error encountered: {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
	}
}
