/*
 * Picks local files, uploads them, and passes the finished, checked ones to FilesSelected.
 * Window_Loaded opens a file dialog at once and closes the window if that dialog is cancelled.
 * Each chosen file is added to UploadFiles and posted through StartUploadMYFile, whose result
 * string decides what happens next: "0" opens FileExistsWindow, "1" marks the file done and
 * checked, and "3" raises Auth_Error. Insert passes on the completed, checked files and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Extensions;
using Valradex.Enterprise.Framework.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.UI.Windows;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Management;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Valradex.Enterprise.UI.Windows
{
    /// <summary>
    /// Interaction logic for UploadFileWindow.xaml
    /// </summary>
    public partial class UploadFileWindow
    {
        public event EventHandler<Framework.EventArgs<List<UploadFile>>> FilesSelected;
        public event EventHandler<Framework.EventArgs<string>> Auth_Error;

        public ObservableCollection<UploadFile> UploadFiles { get; private set; }
        /// <summary>
        /// All returns true when the list is empty, so an empty window can always be closed with
        /// Escape.
        /// </summary>
        private bool CanClose => UploadFiles.All(f => f.Completed);


        public UploadFileWindow()
        {
            InitializeComponent();
            UploadFiles = new ObservableCollection<UploadFile>();
            DataContext = this;
        }

		private void VerifyFileExists(string path)
		{
			// The file enters the list with VerifyingFilename already set, so its row starts in
			// that state until StartUploadMYFile clears it.
			var uploadFile = new UploadFile { Path = path, VerifyingFilename = true };
			UploadFiles.Add(uploadFile);

			VerifyFilenameAsync(uploadFile);
		}

		private void StartUploadFile(UploadFile file, VerifyResponse response)
		{
			file.VerifyingFilename = false;
			file.Upload(response);
		}

		private void StartUploadMYFile(UploadFile file,string folder)
		{
			file.VerifyingFilename = false;
			// The result is compared with "0", "1" and "3"; any other value leaves the file in the
			// list with nothing further done here.
			string result = file.POSTfile(file, folder);
			if (result == "0")
			{
				var fileExistsWindow = new FileExistsWindow { UploadFile = file };
				// Either choice in the dialog posts the same file again with an empty folder,
				// which can lead back to this dialog, while cancelling removes the file from the
				// list.
				if (fileExistsWindow.ShowDialog() == true)
				{
					if (fileExistsWindow.IsOverwrite)
					{
						StartUploadMYFile(file, "");
					}
					else
					{
						VerifyFilenameAsync(file);
					}
				}
				else
				{
					UploadFiles.Remove(file);
				}
			}

			if (result == "1")
			{
				// Marks the file as fully uploaded and checks it for insertion.
				file.Progress = 100;
				file.VerifyingFilename = true;
				file.IsChecked = true;
				
				file.VerifyingFilename = false;
			}
			if (result == "3")
			{
				// Only the event is raised; the window stays open.
				OnAuth_Error("You need to sign in or sign up before continuing.");
			}
		}

		/// <summary>
		/// Posts the file again through StartUploadMYFile with an empty folder; nothing here is
		/// awaited.
		/// </summary>
		private void VerifyFilenameAsync(UploadFile file)
        {
						StartUploadMYFile(file, "");
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			var dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VerifyFileExists(dialog.FileName);
            }
            else
            {
                // Cancelling the first dialog closes the window before any file has been added.
                Close();
            }
        }

        private void AddFileButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Extra files join the same list, and cancelling this dialog leaves the window
                // open.
                VerifyFileExists(dialog.FileName);
            }
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            // The query is lazy; ToList below takes the snapshot that is passed to the event
            // before the flags are cleared.
            var files = UploadFiles.Where(u => u.Completed && u.IsChecked);
            if (!files.Any())
            {
                MessageBox.Show(
                    "No files selected to insert in e-mail message.",
                    "Valradex", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            OnFilesSelected(files.ToList());
            // Subscribers have already run by the time this clears IsChecked on the same objects
            // they were given.
            files.ForEach(f => f.IsChecked = false);

            Close();
        }

        private void UploadFileWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape is ignored while any file is not yet Completed.
            if (e.Key == Key.Escape && CanClose) Close();
        }

        protected virtual void OnFilesSelected(List<UploadFile> e)
        {
            var handler = FilesSelected;
            if (handler != null) handler(this, new Framework.EventArgs<List<UploadFile>>(e));
        }
        protected virtual void OnAuth_Error(string error)
        {
            var handler = Auth_Error;
            if (handler != null) handler(this, new Framework.EventArgs<string>(error));
        }
    }
}
