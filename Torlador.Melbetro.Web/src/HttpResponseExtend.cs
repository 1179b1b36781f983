/*
 * Extension methods that send a download to the client: a file from a local path, a file fetched
 * from the Mongo file service found in ServicesContainer, or an Excel workbook built from sheet
 * definitions. Each sets the content type and an attachment Content-Disposition header, writes the
 * body, then flushes and ends the response, so nothing can be written after these calls.
 */
using Torlador.Melbetro.Helpers;
using System;
using System.IO;
using System.Text;
using System.Web;

namespace Torlador.Melbetro.Web
{
    public static class HttpResponseExtend
    {
        /// <summary>
        /// 响应下载文件
        /// </summary>
        /// <param name="response"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        public static void DownloadFile(this HttpResponse response, string filePath = "", string fileName = "")
        {
            // A missing file returns without writing anything, so the caller's normal response
            // continues.
            if (File.Exists(filePath))
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.GetFileName(filePath);
                }


                // The whole file is read into memory with one read call, so its length must fit in
                // an int.
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                byte[] bytes = new byte[(int)fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
                response.ContentType = "application/octet-stream";

                //通知浏览器下载文件而不是打开  
                response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName, Encoding.UTF8));
                response.BinaryWrite(bytes);
                response.Flush();
                // End stops processing of the request, so caller code after this call does not run
                // normally.
                response.End();

            }
        }

        /// <summary>
        /// 响应下载文件
        /// </summary>
        /// <param name="response"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        public static void DownloadFileFromMongo(this HttpResponse response, string fileId = "", string fileName = "")
        {
            if (string.IsNullOrEmpty(fileId))
            {
                throw new ArgumentNullException("fileId");
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            // Resolved on each call; a null result means the service was not registered.
            var dbProvider = ServicesContainer.GetService<Mongo.IMongoDbService>();

            if (dbProvider == null)
            {
                throw new System.Exception("未找到服务【Torlador.Melbetro.DBServices.IMongoDbService】，确认服务已注册。");
            }

            // Always uses the fixed connection key and conditions shown.
            var fileData = dbProvider.GetFile(fileId, connectionKey: "torlador", conditions: "torlador_default");

            response.ContentType = "application/octet-stream";

            //通知浏览器下载文件而不是打开  
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName, Encoding.UTF8));
            response.BinaryWrite(fileData);
            response.Flush();
            response.End();

        }

        public static void DownloadExcel(this HttpResponse response, string fileName, params ExcelSheet[] sheets)
        {
            var filename = fileName;
            // A blank name becomes a GUID with ".xlsx"; a name already ending in ".xls" or
            // ".xlsx", in any case, is kept, and any other name gets ".xlsx" added.
            if (string.IsNullOrWhiteSpace(filename))
            {
                filename = Guid.NewGuid().ToString() + ".xlsx";
            }
            if (!filename.ToLower().EndsWith(".xls") && !filename.ToLower().EndsWith(".xlsx"))
            {
                filename += ".xlsx";
            }


            response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            response.AppendHeader("content-disposition", "attachment; filename=" + filename);

            ExcelBuilderService excelbuilder = new ExcelBuilderService();

            int i = 0;
            // BeginWrite must come before the sheets are added, and EndWrite before the content is
            // read.
            excelbuilder.BeginWrite();


            foreach (var item in sheets)
            {
                i++;
                // Unnamed sheets are named by their 1-based position, so a third unnamed sheet
                // becomes "sheet3".
                excelbuilder.AddSheet(item.Data, item.Title, string.IsNullOrEmpty(item.SheetName) ? "sheet" + i.ToString() : item.SheetName, item.Columns);
            }

            excelbuilder.EndWrite();

            response.Write(excelbuilder.GetFileContent());
            response.Flush();
            response.End();
        }


    }
}
