/*
 * Holds one exception's code, numeric code value, display title, message, handling type and log
 * source, together with a per-instance GUID id and the local time the object was created. The
 * parameterless constructor fills both time fields. The full constructor fills only the formatted
 * string and leaves ErrorTime at 0.
 */
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Exception
{
    public class ExceptionObject
    {
        /// <summary>
        /// A new GUID is made per instance, set before either constructor body runs, so both
        /// constructors give each object its own id.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        private string _code = "";
        private string _message = "";
        /// <summary>
        /// Objects made with the parameterless constructor keep CommitAndError until OperationType
        /// is set.
        /// </summary>
        private OperationType _type = OperationType.CommitAndError;

        public ExceptionObject()
        {
            var now = DateTime.Now;
            this.ErrorTime = now.ToLongTimeStamp();
            // The six f specifiers add microsecond digits after a space, in local time; the full
            // constructor uses the same format.
            this.ErrorTimeString = now.ToString("yyyy-MM-dd HH:mm:ss ffffff");
        }
        public ExceptionObject(string code,int codeValue,string title, string message, OperationType type, LogSource sourceType)
        {
            this.ErrorTimeString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff");
            this.Code = code;
            this.CodeValue = codeValue;
            this.Title = title;
            this.Message = message;
            this.OperationType = type;
            this.LogSourceType = sourceType;
        }
        public string Id { get => _id; private set => _id = value; }
        public string Code { get => _code; set => _code = value; }
        public int CodeValue { get; set; }
        /// <summary>
        /// 标题，在用户界面展示的
        /// </summary>
        public string Title { get; set; }
        public string Message { get => _message; set => _message = value; }
        public OperationType OperationType { get => _type; set => _type = value; }
        public bool IsSystem
        {
            get => LogSourceType == LogSource.System;
        }
        /// <summary>
        /// Only constructors or subclasses can set this; the parameterless constructor leaves the
        /// enum's default value.
        /// </summary>
        public LogSource LogSourceType { get; protected set; }
        public long ErrorTime { get; private set; }
        public string ErrorTimeString { get; private set; }
        public override string ToString()
        {
            // Title Save, Code E01 and Message disk full give the ErrorTimeString followed by " -
            // Save(E01):disk full". An unset Title prints as nothing.
            return $"{ErrorTimeString} - {Title}({Code}):{Message}";
        }
    }
}
