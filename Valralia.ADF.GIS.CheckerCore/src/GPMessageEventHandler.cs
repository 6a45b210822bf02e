using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 接收地理处理器的事件（IGeoProcessorEvents），转为 .NET 事件。
    /// </summary>
    public class GPMessageEventHandler : IGeoProcessorEvents
    {
        public event MessageEventHandler GPMessage;
        public event PreToolExecuteEventHandler GPPreToolExecute;
        public event PostToolExecuteEventHandler GPPostToolExecute;
        public event ToolboxChangedEventHandler GPToolboxChanged;

        public void OnMessageAdded(IGPMessage message)
        {
            // A null message still raises the event, with empty text, so subscribers never receive
            // a null description.
            GPMessage?.Invoke(this, new GPMessageEventArgs(message == null ? string.Empty : message.Description));
        }

        /// <summary>
        /// Only the tool name is forwarded; Values and processID are dropped.
        /// </summary>
        public void PreToolExecute(IGPTool Tool, IArray Values, int processID)
        {
            GPPreToolExecute?.Invoke(this, new GPPreToolExecuteEventArgs(Tool == null ? string.Empty : Tool.Name));
        }

        public void PostToolExecute(IGPTool Tool, IArray Values, int result, IGPMessages Messages)
        {
            // The result code is forwarded, but the Messages collection is not.
            GPPostToolExecute?.Invoke(this, new GPPostToolExecuteEventArgs(Tool == null ? string.Empty : Tool.Name, result));
        }

        public void ToolboxChange()
        {
            GPToolboxChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
