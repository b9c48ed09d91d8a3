/*
 * Builds disk paths and web URLs for uploaded content and saves, copies and deletes those files,
 * with all of them kept under one root folder read from configuration. Files are grouped into
 * bucket folders: banners sit directly in their bucket, while attachments and profile attachments
 * go in nested folders derived from a nine-digit id. The public methods build a relative path and
 * hand it to private helpers that join the root, bucket, relative path and file name. The file
 * name returned by a save is the name actually written, which callers need for later URL or path
 * lookups.
 */
using System;
using System.Configuration;
using System.IO;

namespace ZalmeTra.App.Helpers {
    public class FileHelper {
        #region Banner

        public static string GetBannerUrl(string fileName) {
            return GetFileUrl("Banners", null, fileName);
        }

        /// <summary>
        /// Names the banner after the course id plus the lowercased upload extension, so
        /// "Photo.JPG" for course 42 becomes "42.jpg" and replaces any earlier banner of that
        /// course with the same extension.
        /// </summary>
        public static string SaveBanner(int courseId, string fileName, Stream fileContents) {
            string extension = ParseFileExtension(fileName);
            string newFileName = string.Format("{0}.{1}", courseId, extension);
            return SaveFile("Banners", null, newFileName, fileContents);
        }

        /// <summary>
        /// Copies an existing banner under the new course's id and returns the new name, or an
        /// empty string when the source file is not on disk; the source stream is closed once the
        /// copy ends.
        /// </summary>
        public static string DuplicateBanner(int newCourseId, string fileNameToDuplicate) {
            string extension = ParseFileExtension(fileNameToDuplicate);
            string newFileName = string.Format("{0}.{1}", newCourseId, extension);

            string pathToDuplicate = GetFilePath("Banners", null, fileNameToDuplicate);
            if (File.Exists(pathToDuplicate)) {
                using (Stream fileContents = File.OpenRead(pathToDuplicate)) {
                    return SaveFile("Banners", null, newFileName, fileContents);
                }
            }
            return string.Empty;
        }

        #endregion

        #region Attachment

        /// <summary>
        /// Pads the id to nine digits and splits it into three folder levels, so submission 12345
        /// with field 7 gives "000/012/345/7". This keeps each folder to at most a thousand
        /// subfolders. The URL form uses '/', while the path, save and delete methods below use '\'
        /// with the same split.
        /// </summary>
        public static string GetAttachmentUrl(int submissionId, int fieldId, string fileName) {
            string b = submissionId.ToString("D9").Substring(0, 3);
            string m = submissionId.ToString("D9").Substring(3, 3);
            string t = submissionId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}/{1}/{2}/{3}", b, m, t, fieldId);
            return GetFileUrl("Attachments", relativePath, fileName);
        }

        public static string GetAttachmentPath(int submissionId, int fieldId, string fileName) {
            string b = submissionId.ToString("D9").Substring(0, 3);
            string m = submissionId.ToString("D9").Substring(3, 3);
            string t = submissionId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}\\{1}\\{2}\\{3}", b, m, t, fieldId);
            return GetFilePath("Attachments", relativePath, fileName);
        }

        public static string SaveAttachment(int submissionId, int fieldId, string fileName, Stream fileContents) {
            string b = submissionId.ToString("D9").Substring(0, 3);
            string m = submissionId.ToString("D9").Substring(3, 3);
            string t = submissionId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}\\{1}\\{2}\\{3}", b, m, t, fieldId);
            return SaveFile("Attachments", relativePath, fileName, fileContents);
        }

        public static bool DeleteAttachment(int submissionId, int fieldId, string fileName) {
            string b = submissionId.ToString("D9").Substring(0, 3);
            string m = submissionId.ToString("D9").Substring(3, 3);
            string t = submissionId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}\\{1}\\{2}\\{3}", b, m, t, fieldId);
            return DeleteFile("Attachments", relativePath, fileName);
        }

        #endregion

        #region Profile Attachment

        public static string GetProfileAttachmentUrl(int userId, string fieldName, string fileName) {
            string b = userId.ToString("D9").Substring(0, 3);
            string m = userId.ToString("D9").Substring(3, 3);
            string t = userId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}/{1}/{2}/{3}", b, m, t, fieldName);
            return GetFileUrl("ProfileAttachments", relativePath, fileName);
        }

        public static string SaveProfileAttachment(int userId, string fieldName, string fileName, Stream fileContents) {
            string b = userId.ToString("D9").Substring(0, 3);
            string m = userId.ToString("D9").Substring(3, 3);
            string t = userId.ToString("D9").Substring(6, 3);

            string relativePath = string.Format("{0}\\{1}\\{2}\\{3}", b, m, t, fieldName);
            return SaveFile("ProfileAttachments", relativePath, fileName, fileContents);
        }

        #endregion

        #region Common Functions

        private static string SaveFile(string bucketName, string relativePath, string fileName, Stream fileContents) {
            // Removes '&', '%' and ':' and then keeps only the last path segment, so
            // "C:\x\a&b.pdf" is stored as "ab.pdf".
            fileName = Path.GetFileName(fileName.Replace("&", "").Replace("%", "").Replace(":", ""));
            // Folders are created only for a non-empty relative path; banners have none and go
            // straight into the bucket folder, which must already exist.
            if (relativePath.IsNotNullOrEmpty()) Directory.CreateDirectory(GetDirectoryPath(bucketName, relativePath));
            string path = GetFilePath(bucketName, relativePath, fileName);

            // Write file to disk
            var writeStream = File.Open(path, FileMode.Create, FileAccess.Write);

            // Copies in 1024-byte chunks from the stream's current position until Read returns 0.
            // FileMode.Create above overwrites any file with the same name.
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            while ((bytesRead = fileContents.Read(buffer, 0, 1024)) > 0) {
                writeStream.Write(buffer, 0, bytesRead);
            }
            writeStream.Close();

            return fileName;
        }

        /// <summary>
        /// Returns false when no file exists at the built path, and true after a delete.
        /// </summary>
        private static bool DeleteFile(string bucketName, string relativePath, string fileName) {
            bool success = false;
            string path = GetFilePath(bucketName, relativePath, fileName);
            if (File.Exists(path)) {
                File.Delete(path);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Joins the parts with '\' under the ContentFolderRootPath setting, and strips any folder
        /// part from the name first.
        /// </summary>
        private static string GetFilePath(string bucketName, string relativePath, string fileName) {
            string container = ConfigurationManager.AppSettings["ContentFolderRootPath"];
            fileName = Path.GetFileName(fileName);
            if (relativePath.IsNotNullOrEmpty())
                return string.Format("{0}\\{1}\\{2}\\{3}", container, bucketName, relativePath, fileName);
            else
                return string.Format("{0}\\{1}\\{2}", container, bucketName, fileName);
        }

        private static string GetDirectoryPath(string bucketName, string relativePath) {
            string container = ConfigurationManager.AppSettings["ContentFolderRootPath"];
            return string.Format("{0}\\{1}\\{2}", container, bucketName, relativePath);
        }

        /// <summary>
        /// Joins with '/' under the ContentFolderRootUrl setting; the file name is used as given.
        /// </summary>
        private static string GetFileUrl(string bucketName, string relativePath, string fileName) {
            string container = ConfigurationManager.AppSettings["ContentFolderRootUrl"];
            if (relativePath.IsNotNullOrEmpty())
                return string.Format("{0}/{1}/{2}/{3}", container, bucketName, relativePath, fileName);
            else
                return string.Format("{0}/{1}/{2}", container, bucketName, fileName);
        }

        /// <summary>
        /// Takes the text after the last '.', lowercased: "a.b.PNG" gives "png", while "name." or a
        /// name with no '.' gives an empty string.
        /// </summary>
        private static string ParseFileExtension(string fileName) {
            string ext = string.Empty;
            int periodIndex = fileName.LastIndexOf('.');
            int extensionStart = periodIndex + 1;
            if (periodIndex >= 0 && extensionStart < fileName.Length) {
                ext = fileName.Substring(extensionStart, fileName.Length - extensionStart).ToLower();
            }
            return ext;
        }

        #endregion
    }
}
