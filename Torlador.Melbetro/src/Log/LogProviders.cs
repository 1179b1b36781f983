/*
 * Takes log entries as ILogData and writes them out in one of two ways: one provider prints a
 * coloured line to the console, the other appends to a per-day file as plain text or XML,
 * depending on LogFileType. FileLogProvider sends Write through WriteLog to WriteTxt or WriteXml.
 * Every write, and every read-back through GetLogs and GetLogsXml, gets its file name from
 * GetLogFilePath, which also fills LogSavePath and the stored prefix the first time it is used.
 * Neither provider can look entries up or list them, and capture calls do nothing. LogData is a
 * plain property holder implementing ILogData.
 */
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Log {
    /// <summary>
    /// Prints each entry to standard output, coloured by level, and keeps nothing, so reads come
    /// back empty.
    /// </summary>
    public class ConsoleLogProvider : Torlador.Melbetro.Core.BaseService, ILogServiceProvider, Torlador.Melbetro.Factory.IFactoryInnerService, Torlador.Melbetro.Core.IService {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo() {
            return new Core.MonitorInfo(this);
        }
        public string Key {
            get {
                // The key is built from the type, not the instance, so every ConsoleLogProvider
                // reports the same key.
                return typeof(ConsoleLogProvider).TypeGuid().ToString();
            }
        }

        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope {
            get {
                return Torlador.Melbetro.Core.ServiceLifeScope.Sington;
            }
        }

        public bool IsEnable { get; set; } = true;


        public ConsoleLogProvider(bool isDebug = false) : base(isDebug) {
            Priority = 10;
        }

        /// <summary>
        /// The print runs on a thread-pool task that is awaited, so the caller waits for the line.
        /// Errors while formatting or printing are caught and reported as a red error line.
        /// </summary>
        public async System.Threading.Tasks.Task Write(ILogData data) {
            await System.Threading.Tasks.Task.Run(delegate {
                    try {
                        // DarkGray is the fallback for any level the switch does not name.
                        System.ConsoleColor color = System.ConsoleColor.DarkGray;
                        switch (data.LogLevel) {
                            case LogLevel.Warn:
                                color = System.ConsoleColor.Yellow;
                                break;
                            case LogLevel.Info:
                                color = System.ConsoleColor.White;
                                break;
                            case LogLevel.DbSql:
                                color = System.ConsoleColor.Green;
                                break;
                            case LogLevel.Debug:
                                color = System.ConsoleColor.DarkYellow;
                                break;
                            case LogLevel.Error:
                                color = System.ConsoleColor.Red;
                                break;
                        }

                        // WriteLog comes from Torlador.Melbetro.Extensions, imported by the using
                        // directive; it takes the level, the text and the colour.
                        System.Console.Out.WriteLog(data.LogLevel, "【" + data.LogType.GetDescription() + "】-" + data.Content, color);
                    } catch (System.Exception e) {
                        System.Console.Out.WriteLog(LogLevel.Error, "【日志异常】Console日志登记发生异常：" + e.ToString(), System.ConsoleColor.Red);
                    } finally {
                        // Runs on both the success and the failure path, so the console colour is
                        // restored after each entry.
                        System.Console.ResetColor();
                    }
                });
        }

        /// <summary>
        /// No entries are stored, so a lookup returns null and ListLogs returns an empty array.
        /// </summary>
        public ILogData GetLog(LogLevel level, string key) {
            return null;
        }

        public ILogData[] ListLogs(string keywords, LogLevel level, int limit, int offset, params string[] tableNameSuffixList) {
            return new ILogData[0];
        }

        /// <summary>
        /// The three capture methods have empty bodies, so starting, cancelling or committing a
        /// capture changes nothing.
        /// </summary>
        public void BeginCapture(string flagMsg = "") {
        }

        public void CancelCapture() {
        }

        public void CommitCapture() {
        }
    }

    public class FileLogProvider : Torlador.Melbetro.Core.BaseService, ILogServiceProvider, Torlador.Melbetro.Factory.IFactoryInnerService, Torlador.Melbetro.Core.IService {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo() {
            return new Core.MonitorInfo(this);
        }
        public string Key {
            get {
                return typeof(FileLogProvider).TypeGuid().ToString();
            }
        }

        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope {
            get {
                return Torlador.Melbetro.Core.ServiceLifeScope.Session;
            }
        }

        /// <summary>
        /// Chooses the writer in WriteLog and also becomes the file extension, so files written as
        /// Txt are not found by reads made while the type is Xml.
        /// </summary>
        public LogFileType LogFileType { get; set; }


        public string LogSavePath { get; private set; }

        /// <summary>
        /// Stays empty when a path is passed in, so those files get no prefix. It is set only in
        /// the branch of GetLogFilePath that derives LogSavePath.
        /// </summary>
        private string logFilePrefix = "";


        public FileLogProvider(string path, bool isDebug) : this(path, LogFileType.Txt, isDebug) {
            Priority = 90;
        }

        public bool IsEnable { get; set; } = true;


        public FileLogProvider(string path, LogFileType fileType = LogFileType.Txt, bool isDebug = false) : base(isDebug) {
            Priority = 90;
            LogSavePath = path;
            LogFileType = fileType;
        }

        public async System.Threading.Tasks.Task Write(ILogData data) {
            string title = data.Title;
            // Title becomes the code part of the line. The level name is padded to five characters
            // so columns line up: Info becomes "Info " while Error and DbSql already fill five.
            await WriteLog(title, $"{data.LogTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff")}【{data.LogLevel.ToString().PadRight(5, ' ')}】-【{data.LogType.GetDescription()}】:({data.Operator}){data.Content}", data.LogType);
        }

        public ILogData GetLog(LogLevel level, string key) {
            return null;
        }

        /// <summary>
        /// Like GetLog, this provider lists nothing: file logs are read back with GetLogs or
        /// GetLogsXml.
        /// </summary>
        public ILogData[] ListLogs(string keywords, LogLevel level, int limit, int offset, params string[] tableNameSuffixList) {
            return new ILogData[0];
        }

        /// <summary>
        /// Only the Txt and Xml values write anything; any other LogFileType value drops the entry.
        /// </summary>
        private async System.Threading.Tasks.Task WriteLog(string code, string description, LogSource type) {
            if (LogFileType == LogFileType.Txt) {
                await WriteTxt(code, description, type);
            }

            if (LogFileType == LogFileType.Xml) {
                // WriteXml is synchronous, so in Xml mode the whole load, append and save runs on
                // the caller's thread before the task completes.
                WriteXml(code, description, type);
            }
        }

        private void WriteXml(string code, string description, LogSource type) {
            try {
                string logFilePath = GetLogFilePath(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, type);
                // An existing file is loaded whole, given one more Log element under the Logs
                // root, and saved back, so every write rewrites that day's entire file.
                if (System.IO.File.Exists(logFilePath)) {
                    System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                    // A null resolver keeps Load from fetching external DTDs or entities that the
                    // file refers to.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(logFilePath);
                    System.Xml.XmlElement xmlElement = xmlDocument.CreateElement("Log");
                    System.Xml.XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("ID");
                    xmlAttribute.Value = System.Guid.NewGuid().ToString().ToUpper();
                    xmlElement.Attributes.Append(xmlAttribute);
                    xmlAttribute = xmlDocument.CreateAttribute("PropertyCode");
                    xmlAttribute.Value = type.ToString();
                    xmlElement.Attributes.Append(xmlAttribute);
                    System.Xml.XmlElement fieldElement = xmlDocument.CreateElement("Time");
                    fieldElement.InnerXml = System.DateTime.Now.ToString();
                    xmlElement.AppendChild(fieldElement);
                    fieldElement = xmlDocument.CreateElement("Opusr");
                    fieldElement.InnerText = User;
                    xmlElement.AppendChild(fieldElement);
                    fieldElement = xmlDocument.CreateElement("OperationCode");
                    fieldElement.InnerText = code;
                    xmlElement.AppendChild(fieldElement);
                    fieldElement = xmlDocument.CreateElement("Description");
                    fieldElement.InnerText = description;
                    xmlElement.AppendChild(fieldElement);
                    // Indexing by "Logs" finds the root written by the else branch. A file without
                    // that root gives null here, and the resulting exception goes to the hook
                    // below.
                    xmlDocument["Logs"].AppendChild(xmlElement);
                    xmlDocument.Save(logFilePath);
                } else {
                    System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(logFilePath).FullName);
                    // The first entry of a day creates the file with the Logs root and one Log
                    // child, in the same shape the append branch builds, using Encoding.Default.
                    System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(logFilePath, System.Text.Encoding.Default);
                    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteStartElement("Logs");
                    xmlTextWriter.WriteStartElement("Log");
                    xmlTextWriter.WriteAttributeString("ID", System.Guid.NewGuid().ToString().ToUpper());
                    xmlTextWriter.WriteAttributeString("PropertyCode", type.ToString());
                    xmlTextWriter.WriteElementString("Time", System.DateTime.Now.ToString());
                    xmlTextWriter.WriteElementString("Opusr", User);
                    xmlTextWriter.WriteElementString("OperationCode", code);
                    xmlTextWriter.WriteElementString("Description", description);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            } catch (System.Exception e) {
                // Failures are not thrown to the caller. They are submitted through ExceptionHook
                // with FileLogServiceError, so a failed log write does not break the code that
                // logged.
                new Torlador.Melbetro.Hook.ExceptionHook<Torlador.Melbetro.Core.MetaCodes>(Torlador.Melbetro.Core.MetaCodes.FileLogServiceError, e.ToString()).Submit(Torlador.Melbetro.Exception.OperationType.HiddenAndError, LogSource.Operation);
            }
        }

        private async System.Threading.Tasks.Task WriteTxt(string code, string description, LogSource type) {
            // Text lines carry microseconds (six f digits), the code, the source name and the User
            // value, and end with the platform newline so entries stay separated.
            string msg = $"[{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff")}]-[{code}]-[{type.ToString()}]-{User}:{description}" + System.Environment.NewLine;
            try {
                // AppendAllTextAsync creates the file but not its folder, so a missing LogSavePath
                // folder ends in the catch below.
                await System.IO.File.AppendAllTextAsync(GetLogFilePath(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, type), msg);
            } catch (System.Exception e) {
                new Torlador.Melbetro.Hook.ExceptionHook<Torlador.Melbetro.Core.MetaCodes>(Torlador.Melbetro.Core.MetaCodes.FileLogServiceError, e.ToString()).Submit(Torlador.Melbetro.Exception.OperationType.HiddenAndError, LogSource.Operation);
            }
        }

        public System.Data.DataTable GetLogs(LogSource type) {
            return GetLogs(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, type);
        }

        public System.Data.DataTable GetLogs(int year, int month, int day, LogSource type) {
            // Returns null, not an empty table, when the file is missing or ReadXml infers no
            // table. The first inferred table holds the Log rows of an XML-mode file.
            System.Data.DataTable result = null;
            string logFilePath = GetLogFilePath(year, month, day, type);
            if (System.IO.File.Exists(logFilePath)) {
                System.Data.DataSet dataSet = new System.Data.DataSet();
                dataSet.ReadXml(logFilePath);
                if (dataSet.Tables.Count > 0) {
                    result = dataSet.Tables[0];
                }
            }
            return result;
        }

        public System.Xml.XmlDocument GetLogsXml(int year, int month, int day, LogSource type) {
            // A missing file gives an empty XmlDocument rather than null, unlike GetLogs.
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.XmlResolver = null;
            string logFilePath = GetLogFilePath(year, month, day, type);
            if (System.IO.File.Exists(logFilePath)) {
                xmlDocument.Load(logFilePath);
            }
            return xmlDocument;
        }

        /// <summary>
        /// With no LogSavePath set, the first call stores the entry assembly's folder (or the
        /// executing assembly's) in LogSavePath. The file-name prefix found on that call is kept
        /// for later files. When no location is found, "./" and "unittest" are used.
        /// </summary>
        private string GetLogFilePath(int year, int month, int day, LogSource type) {
            string filePrefix = logFilePrefix;
            if (string.IsNullOrEmpty(LogSavePath)) {
                System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
                // A null entry assembly and an empty Location both fall through to the executing
                // assembly.
                string assemblyLocation = ((entryAssembly != null) ? entryAssembly.Location : "");
                if (string.IsNullOrEmpty(assemblyLocation)) {
                    entryAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    assemblyLocation = ((entryAssembly != null) ? entryAssembly.Location : "");
                }
                if (string.IsNullOrEmpty(assemblyLocation)) {
                    LogSavePath = "./";
                    filePrefix = "unittest";
                } else {
                    LogSavePath = System.IO.Path.GetDirectoryName(assemblyLocation);
                    // GetFileName keeps the extension, so App.dll gives the prefix "App.dll" and
                    // file names ending in "_App.dllOperationLog.Txt".
                    filePrefix = System.IO.Path.GetFileName(assemblyLocation);
                }
                logFilePrefix = filePrefix;
            }
            // Month and day are zero-padded after the four-digit year: month 3 and day 5 append
            // "0305", so files sort by date.
            string datePart = year.ToString() + month.ToString().PadLeft(2, '0') + day.ToString().PadLeft(2, '0');
            string logFilePath = "";
            // Only Operation and System map to files. Any other source returns an empty path, so
            // reads find nothing and writes fail into the exception hook.
            switch (type) {
                case LogSource.Operation:
                    logFilePath = System.IO.Path.Combine(LogSavePath, $"{datePart}_{filePrefix}OperationLog.{LogFileType}");
                    break;
                case LogSource.System:
                    logFilePath = System.IO.Path.Combine(LogSavePath, $"{datePart}_{filePrefix}SystemLog.{LogFileType}");
                    break;
            }
            return logFilePath;
        }

        public void BeginCapture(string flagMsg = "") {
        }

        public void CancelCapture() {
        }

        public void CommitCapture() {
        }
    }

    /// <summary>
    /// A settable implementation of ILogData with no logic; because it is internal, only this
    /// assembly can create it.
    /// </summary>
    internal class LogData : ILogData {
        public string Content { get; set; }


        public string HostIp { get; set; }


        public LogLevel LogLevel { get; set; }


        public long LogTime { get; set; }


        public LogSource LogType { get; set; }


        public string Operator { get; set; }


        public string RefMethod { get; set; }


        public string RefType { get; set; }


        public string SessionId { get; set; }


        public string ThreadFlag { get; set; }


        public string Title { get; set; }
    }
}
