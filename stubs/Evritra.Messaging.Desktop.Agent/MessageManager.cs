// Stand-in for the messaging addin's desktop-popup library (WPF windows: the generic message window and the
// SL-Recs one- and two-page windows), which can't run here (WPF is Windows-only). The message and template types
// carry what the addin hands over; a display answers Error at once, as no window can be shown.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Evritra.Messaging.Desktop.Agent.Model;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging.Delivery;

namespace Evritra.Messaging.Desktop.Agent
{
    public class MessageManager
    {
        private static readonly MessageManager Instance = new MessageManager();

        public static MessageManager GetInstance() => Instance;

        public Task<DesktopResult> DisplayMessageAsync(DesktopMessage message, CancellationToken cancellationToken, string windowTypeName)
        {
            return Task.FromResult(new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Error });
        }

        public Task<DesktopResult> DisplaySLRecsMessageAsync(SLRecsMessage message, CancellationToken cancellationToken)
        {
            return Task.FromResult(new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Error });
        }
    }
}

namespace Evritra.Messaging.Desktop.Agent.Services
{
    public class MessageDisplayViewRunner
    {
        private static readonly MessageDisplayViewRunner Instance = new MessageDisplayViewRunner();

        public static MessageDisplayViewRunner GetInstance() => Instance;

        /// <summary>No window can be opened here.</summary>
        public void ShowMessageWindow(string windowTypeName)
        {
        }
    }
}

namespace Evritra.Messaging.Desktop.Agent.Model
{
    public enum DesktopDisplayResult
    {
        Unknown,
        Displayed,
        Canceled,
        ActionButtonClicked,
        WindowCloseButtonClicked,
        Error,
        MessageAlreadyDisplayed,
    }

    public class DesktopResult
    {
        public DesktopDisplayResult DesktopDisplayResult { get; set; }

        public string EventPlugin { get; set; }

        public string EventParamForPlugin { get; set; }
    }

    public class DesktopMessage
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Header { get; set; }
        public string Subheader { get; set; }
        public string Description { get; set; }
        public string LearnMoreDescription { get; set; }
        public List<Option> OptionList { get; set; }
        public List<TextResource> LocalizationList { get; set; }
        public string FriendlyName { get; set; }
        public string AppId { get; set; }
        public string SessionId { get; set; }

        public class TextResource
        {
            public string Id { get; set; }
            public string Text { get; set; }
        }
    }

    public class SLRecsMessage
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public SLRecsPage PageOne { get; set; }
        public SLRecsPage PageTwo { get; set; }
        public List<Option> PageOneOptionList { get; set; }
        public List<Option> PageTwoOptionList { get; set; }
        public string FriendlyName { get; set; }
        public string AppId { get; set; }
        public string SessionId { get; set; }
    }

    /// <summary>The template (XML) of a generic desktop popup.</summary>
    [XmlRoot("DesktopPopupGenericTemplate")]
    public class DesktopPopupGenericTemplate
    {
        public string Header { get; set; }
        public string Subheader { get; set; }
        public string Description { get; set; }
        public string LearnMoreDescription { get; set; }
        public List<Option> OptionList { get; set; }
    }

    /// <summary>The template (XML) of an SL-Recs popup: a title bar and one or two pages.</summary>
    [XmlRoot("DesktopPopupSLRecsTemplate")]
    public class DesktopPopupSLRecsTemplate
    {
        public string TitleBar { get; set; }
        public SLRecsPage PageOne { get; set; }
        public SLRecsPage PageTwo { get; set; }
    }

    public class SLRecsPage
    {
        public string Header { get; set; }
        public string Description { get; set; }
        public List<Option> OptionList { get; set; }
    }
}
