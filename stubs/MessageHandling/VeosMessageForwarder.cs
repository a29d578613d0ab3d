// Stand-in for the host platform's message log library, which is not to be had here.
using System;

namespace torneTec.Veos.Libraries.VeosCore.MessageHandling
{
    /// <summary>
    /// Writes each message as one line to the console, indented by the contexts that are open.
    /// </summary>
    public class VeosMessageForwarder
    {
        private int openContexts;

        public static VeosMessageForwarder Default { get; } = new VeosMessageForwarder();

        /// <summary>
        /// Writes the message and makes it the context of the messages that follow until
        /// RemoveContext.
        /// </summary>
        public void Submit(IVeosBaseMessage message, VeosMessageType messageType)
        {
            Submit(message);
            openContexts++;
        }

        public void Submit(IVeosBaseMessage message)
        {
            Console.WriteLine($"{new string(' ', 2 * openContexts)}{message.Severity} {message.ModuleName} {message.MainModuleNumber}-{message.SubModuleNumber}-{message.MessageCode}: {string.Join(" | ", message.Parameters)}");
        }

        public void RemoveContext()
        {
            openContexts--;
        }
    }
}
