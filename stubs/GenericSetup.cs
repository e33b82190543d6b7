// A stand-in for the GenericSetup wizard host and its Sciter wrapper, which load and drive
// the page handlers. It holds only what the handlers call; no UI is drawn.
using GenericSetup.EventHandlers.Interfaces;
using GenericSetup.EventHandlers.Models;
using GenericSetup.Utility;
using GenericSetup.ViewModels.Interfaces;
using GenericSetup.Wrappers.Sciter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GenericSetup.ViewModels.Interfaces
{
    public interface IDOMBase
    {
        string Value { get; set; }
    }
}

namespace GenericSetup.ViewModels
{
    public class DOMCheckBox : IDOMBase
    {
        public string Value { get; set; }
        public bool Checked { get; set; }
    }
}

namespace GenericSetup.EventHandlers.Interfaces
{
    public interface IViewState
    {
        Dictionary<string, IDOMBase> Controls { get; set; }
    }
}

namespace GenericSetup.EventHandlers.Models
{
    public class SenderArgs
    {
        public string Action { get; set; }
    }

    public class EventResult
    {
        public bool Succeed { get; set; }
        public IViewState ViewState { get; set; }
    }
}

namespace GenericSetup.Container
{
    public class CarrierConfiguration
    {
        public string RuntimeInstallCommandLine { get; set; } = string.Empty;
    }

    public static class CarrierService
    {
        public static CarrierConfiguration CarrierConfiguration { get; set; } = new CarrierConfiguration();
    }
}

namespace GenericSetup.Utility
{
    public static class WizardConfig
    {
        // The bundle being installed (e.g. UT008) and its resources: control id -> text.
        public static string BundleId { get; set; }
        public static Dictionary<string, string> BundleResources { get; set; } = new Dictionary<string, string>();
    }
}

namespace GenericSetup.Wrappers.Sciter
{
    public class SciterValue
    {
        private readonly string _text;
        private readonly Action<SciterValue> _function;

        public SciterValue(string text) { _text = text; }

        // Stands for a page's script function, such as the callback that a page hands a handler.
        public SciterValue(Action<SciterValue> function) { _function = function; }

        public void Call(SciterValue argument) => _function(argument);

        public override string ToString() => _text;
    }

    public static class CustomSciterHost
    {
        // There is no UI thread here: the action runs at once.
        public static void InvokePost(Action action) => action();
    }
}

namespace GenericSetup.EventHandlers
{
    public abstract class BaseEventHandler
    {
        public abstract bool Run(SenderArgs senderArgs, string viewState, SciterValue asyncSenderCallback);

        public virtual bool OnLoad(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => true;

        public abstract bool OnGoBack(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback);

        public abstract bool OnGoNext(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback);

        public virtual bool OnCloseRequest(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => Answer(asyncSenderCallback);

        public virtual bool OnCloseCanceled(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => Answer(asyncSenderCallback);

        public virtual bool OnClose(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => Answer(asyncSenderCallback);

        public bool GoBack(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => Answer(asyncSenderCallback);

        public bool GoNext(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback) => Answer(asyncSenderCallback);

        public virtual bool BeforeGoingNextPage(IViewState vs) => true;

        public IViewState ReplaceControlsValueWithBundleResource(IViewState vs)
        {
            foreach (var control in vs.Controls)
            {
                if (WizardConfig.BundleResources.TryGetValue(control.Key, out var text))
                {
                    control.Value.Value = text;
                }
            }
            return vs;
        }

        private static bool Answer(SciterValue asyncSenderCallback)
        {
            CustomSciterHost.InvokePost(() =>
                asyncSenderCallback.Call(new SciterValue(JsonConvert.SerializeObject(new EventResult { Succeed = true }))));
            return true;
        }
    }
}
