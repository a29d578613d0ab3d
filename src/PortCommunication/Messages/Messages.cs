/*
 * Message types for this module. BaseMessage stamps each message with the module name and numbers
 * from PortCommunicationComponent. Each subclass fixes its severity, a message code from 1 to 5
 * and a dialog format, then adds its text parameters.
 */
using System;
using torneTec.Veos.Components.PortCommunication.Properties;
using torneTec.Veos.Libraries.VeosCore.MessageHandling;

namespace torneTec.Veos.Components.PortCommunication.Messages
{
    [Serializable]
    public class BaseMessage : VeosBaseMessage
    {
        protected BaseMessage(Severity severity) : base(severity)
        {
            ModuleName = PortCommunicationComponent.ModuleName;
            MainModuleNumber = PortCommunicationComponent.MainModuleNumber;
            SubModuleNumber = PortCommunicationComponent.SubModuleNumber;
        }
    }

    public class StarvationMessage : BaseMessage
    {
        /// <summary>
        /// Parameters are added as input process name, output process name, then reason.
        /// </summary>
        public StarvationMessage(string inputApplicationProcessName, string outputApplicationProcessName, string reason) : base(Severity.Warning)
        {
            MessageCode = 1;
            DialogFormat = DialogFormat.Markdown;
            AddParameter(inputApplicationProcessName);
            AddParameter(outputApplicationProcessName);
            AddParameter(reason);
        }
    }

    public class DeadlockOccurredMessage : BaseMessage
    {
        /// <summary>
        /// An Error, whereas StarvationMessage is only a Warning.
        /// </summary>
        public DeadlockOccurredMessage(string cyclePath) : base(Severity.Error)
        {
            MessageCode = 2;
            DialogFormat = DialogFormat.Markdown;
            AddParameter(cyclePath);
        }
    }

    public class StarvationOccurredMessage : BaseMessage
    {
        public StarvationOccurredMessage(string starvationPath) : base(Severity.Error)
        {
            MessageCode = 3;
            DialogFormat = DialogFormat.Markdown;
            AddParameter(starvationPath);
        }
    }

    public class InportOrigin : BaseMessage
    {
        public InportOrigin(string portOrigin) : base(Severity.Warning)
        {
            MessageCode = 4;
            // Uses xhtml rather than Markdown, as OutportOrigin does.
            DialogFormat = DialogFormat.xhtml;
            AddParameter(portOrigin);
        }
    }

    public class OutportOrigin : BaseMessage
    {
        public OutportOrigin(string portOrigin) : base(Severity.Warning)
        {
            MessageCode = 5;
            DialogFormat = DialogFormat.xhtml;
            AddParameter(portOrigin);
        }
    }
}
