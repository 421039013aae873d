/*
 * Builds one log line from a message and a level by writing the configured fields in the
 * configured order. Each field is followed by a space, the delimiter and a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Interfaces.Logging;

namespace SetupRST.Tools.Logging
{
    public class LogEntryFormatter : ILogEntryFormatter
    {
        private string delimeter;
        private string dateTimeFormat;
        private LogOutputField[] outputFieldsAndOrder;

        public LogEntryFormatter(IEnumerable<LogOutputField> outputFieldsAndOrder, string dateTimeFormat = "yyyy/MM/dd HH:mm:ss", string delimeter = "|")
        {
            this.delimeter = delimeter;
            this.dateTimeFormat = dateTimeFormat;
            // The field list is copied once here, so later changes to the caller's sequence do not
            // affect formatting; a field listed twice is written twice.
            this.outputFieldsAndOrder = outputFieldsAndOrder.ToArray();
        }

        public string Format(string message, LogLevel level)
        {
            var result = new StringBuilder();
            // Example: fields LEVEL, MESSAGE with level INFO and message Started give "INFO |
            // Started | ", including the trailing delimiter.
            for(var i = 0; i < outputFieldsAndOrder.Length; ++i)
            {
                switch(outputFieldsAndOrder[i])
                {
                case LogOutputField.LEVEL:
                    result.Append(Enum.GetName(typeof(LogLevel), level) + " " + delimeter + " ");
                    break;
                case LogOutputField.DATE_TIME:
                    // DATE_TIME is local time rendered with dateTimeFormat.
                    result.Append(DateTime.Now.ToString(dateTimeFormat) + " " + delimeter + " ");
                    break;
                case LogOutputField.MESSAGE:
                    result.Append(message + " " + delimeter + " ");
                    break;
                default:
                    break;
                }
            }

            return result.ToString();
        }
    }
}
