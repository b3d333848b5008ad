using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// A file picked for upload and its state in the upload window.
    /// </summary>
    public class UploadFile : INotifyPropertyChanged
    {
        private string _path;
        private string _filename;
        private bool _verifyingFilename;
        private int _progress;
        private bool _isChecked;
        private bool _completed;
        // The name the server last said exists; posting it again is the user's Overwrite.
        private string _existingFilename;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting the path also takes its file name as the name to upload under.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged();
                Filename = System.IO.Path.GetFileName(value);
            }
        }

        public string Filename
        {
            get => _filename;
            set { _filename = value; OnPropertyChanged(); }
        }

        public bool VerifyingFilename
        {
            get => _verifyingFilename;
            set { _verifyingFilename = value; OnPropertyChanged(); }
        }

        public int Progress
        {
            get => _progress;
            set { _progress = value; OnPropertyChanged(); }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; OnPropertyChanged(); }
        }

        public bool Completed
        {
            get => _completed;
            set { _completed = value; OnPropertyChanged(); }
        }

        public UploadResponse UploadResponse { get; set; }

        /// <summary>
        /// Uploads the file under its Filename into folder, with the session headers. Answers "1"
        /// when it is stored (UploadResponse filled), "0" when the name exists, "3" when the
        /// session has expired and "2" when the server refuses the upload otherwise. An exception
        /// (no connection, a file that can't be read) goes to the caller.
        /// </summary>
        public string POSTfile(UploadFile file, string folder)
        {
            var resources = Application.Current.Resources;
            using (var client = new HttpClient())
            using (var content = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Add("access-token", resources["Token"].ToString());
                client.DefaultRequestHeaders.Add("client", resources["clint"].ToString());
                client.DefaultRequestHeaders.Add("uid", resources["uid"].ToString());
                client.DefaultRequestHeaders.Add("token-type", resources["tokentype"].ToString());
                client.DefaultRequestHeaders.Add("expiry", resources["expiry"].ToString());

                content.Add(new StringContent(file.Filename), "filename");
                content.Add(new StringContent(folder ?? ""), "folder");
                if (file.Filename == file._existingFilename)
                    content.Add(new StringContent("true"), "overwrite");
                content.Add(new ByteArrayContent(File.ReadAllBytes(file.Path)), "file", file.Filename);

                var response = client.PostAsync(Api<JoinedApiResponse>.ApiUrl + "/uploads.json", content).Result;
                var json = response.Content.ReadAsStringAsync().Result;

                if (response.StatusCode == HttpStatusCode.Unauthorized) return "3";
                if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    file._existingFilename = file.Filename;
                    return "0";
                }

                var result = JsonConvert.DeserializeObject<UploadResponse>(json);
                if (!response.IsSuccessStatusCode || result == null || !result.Success) return "2";

                file.UploadResponse = result;
                file.Completed = true;
                return "1";
            }
        }

        /// <summary>
        /// Posts the file with the presigned fields to the presigned URL that a verify call gave.
        /// </summary>
        public void Upload(VerifyResponse response)
        {
            using (var client = new HttpClient())
            using (var content = new MultipartFormDataContent())
            {
                foreach (var field in response.PresignedFields)
                    content.Add(new StringContent(field.Value), field.Key);
                content.Add(new ByteArrayContent(File.ReadAllBytes(Path)), "file", Filename);

                Completed = client.PostAsync(response.PresignedUrl, content).Result.IsSuccessStatusCode;
                Progress = Completed ? 100 : 0;
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
