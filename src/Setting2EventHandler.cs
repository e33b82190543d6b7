using GenericSetup.Container;
using GenericSetup.EventHandlers;
using GenericSetup.EventHandlers.Interfaces;
using GenericSetup.EventHandlers.Models;
using GenericSetup.Utility;
using GenericSetup.ViewModels;
using GenericSetup.ViewModels.Interfaces;
using GenericSetup.Wrappers.Sciter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.Remoting;
using System.Text;

namespace galveFen.EventHandlers
{
    /// <summary>
    /// Wizard page handler that writes check box states into the runtime install command line and
    /// appends a campaign argument chosen by bundle ID.
    /// </summary>
    public class Setting2EventHandler : BaseEventHandler
    {
        public class ViewState : IViewState
        {
            public Dictionary<string, IDOMBase> Controls { get; set; }

            public ViewState()
            {
                Controls = new Dictionary<string, IDOMBase>();
            }
        }

        #region Fields

        private ViewState _viewState;

        # endregion Fields

        #region Constructor

        public Setting2EventHandler()
        {
            Initialize();
        }

        #endregion Construct

        #region Methods

        private Dictionary<string, Func<SenderArgs, IViewState, SciterValue, bool>> _actions;

        /// <summary>
        /// Maps the action names sent by the view to handlers. Run throws KeyNotFoundException for
        /// any other name.
        /// </summary>
        private void Initialize()
        {
            _actions = new Dictionary<string, Func<SenderArgs, IViewState, SciterValue, bool>>
            {
                {"LOAD",          OnLoad },
                {"GO_BACK",       OnGoBack },
                {"GO_NEXT",       OnGoNext },
                {"CLOSE_REQUEST", OnCloseRequest },
                {"CLOSE_CANCELED",OnCloseCanceled },
                {"CLOSE",         OnClose },
            };
        }

        public override bool Run(SenderArgs senderArgs, string viewState, SciterValue asyncSenderCallback)
        {
            ViewState vs = null;
            // A null or empty payload reaches the handler as a null view state.
            if (!string.IsNullOrEmpty(viewState))
            {
                var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
                vs = JsonConvert.DeserializeObject<ViewState>(viewState, settings);
            }

            return _actions[senderArgs.Action].Invoke(senderArgs, vs, asyncSenderCallback);
        }

        public override bool OnLoad(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback)
        {
            
            var viewState = (ViewState) vs;

            // The state is built only on the first load. Later loads send back the values last
            // saved by GO_BACK or GO_NEXT.
            if (_viewState == null)
            {
                _viewState = new ViewState();

                if (viewState != null)
                {
                    _viewState = (ViewState)ReplaceControlsValueWithBundleResource(viewState);
                }
            }

            CustomSciterHost.InvokePost(() =>
            {
                var eventResult = new EventResult
                {
                    Succeed = true,
                    ViewState = _viewState,
                };

                asyncSenderCallback.Call(new SciterValue(JsonConvert.SerializeObject(eventResult)));
            });
            return base.OnLoad(senderArgs, vs, asyncSenderCallback);
        }

        public override bool OnGoBack(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback)
        {
            _viewState = (ViewState)vs;

            return GoBack(senderArgs, vs, asyncSenderCallback);
        }

        public override bool OnGoNext(SenderArgs senderArgs, IViewState vs, SciterValue asyncSenderCallback)
        {
            // Saved before the flags are written, so returning to this page restores the user's
            // choices.
            _viewState = (ViewState)vs;

            BeforeGoingNextPage(vs);

            return GoNext(senderArgs, vs, asyncSenderCallback);
        }

        public override bool BeforeGoingNextPage(IViewState vs)
        {
            var viewState = (ViewState)vs;
            var commandLine = CarrierService.CarrierConfiguration.RuntimeInstallCommandLine;

            if (string.IsNullOrEmpty(commandLine))
            {
                commandLine = "0000000101100000";
            }

            var sb = new StringBuilder(commandLine);

            // sl marks the end of the flag block, which is either the first space or the end of
            // the string. With the 16-character default, sl is 16, and positions 2, 5, 11, 0, 1
            // and 10 are written.
            var sl = commandLine.Contains(' ') ? commandLine.IndexOf(' ') : sb.Length;
            // The flag block must be at least 16 characters long, and each control must be a
            // DOMCheckBox, or these writes throw.
            sb[sl - 14] = ((DOMCheckBox)viewState.Controls["CheckBox1"]).Checked ? '1' : '0';
            sb[sl - 11] = ((DOMCheckBox)viewState.Controls["CheckBox2"]).Checked ? '1' : '0';
            sb[sl - 5] = ((DOMCheckBox)viewState.Controls["CheckBox3"]).Checked ? '1' : '0';


            sb[sl - 16] = ((DOMCheckBox)viewState.Controls["CheckBox3"]).Checked ? '1' : '0';
            sb[sl - 15] = ((DOMCheckBox)viewState.Controls["CheckBox4"]).Checked ? '1' : '0';
            sb[sl - 6] = ((DOMCheckBox)viewState.Controls["CheckBox5"]).Checked ? '1' : '0';

            // Everything from the first space on is dropped and replaced by the campaign suffix.
            // Repeated GO_NEXT therefore never stacks campaign arguments, and an unlisted bundle
            // ID leaves only the flag block.
            CarrierService.CarrierConfiguration.RuntimeInstallCommandLine = sb.ToString(0, sl) + GetCampaignId(WizardConfig.BundleId);
            return base.BeforeGoingNextPage(vs);
        }

        /// <summary>
        /// Returns the argument with its leading space, or an empty string for any bundle ID not
        /// listed, null included.
        /// </summary>
        protected static string GetCampaignId(string bundleID) {
            string strCampaignId = string.Empty;
            switch (bundleID)
            {
                case "UT008":
                    strCampaignId = " /CAMPAIGN 180";
                    break;
                case "UT009":
                    strCampaignId = " /CAMPAIGN 181";
                    break;
                case "UT010":
                    strCampaignId = " /CAMPAIGN 182";
                    break;
            }

            return strCampaignId;
        }
        #endregion Methods
    }
}
