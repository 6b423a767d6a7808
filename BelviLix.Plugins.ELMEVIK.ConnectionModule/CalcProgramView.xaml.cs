/*
 * Hosts an embedded browser page that runs the shunt calculation and trades XML strings with it
 * through a polling handshake. The caller sets the input list, index and mode, starts the timer
 * and opens a page. The page raises a loaded event, which the init script forwards to the
 * JS-extension handler, and the handler sets a flag. The next timer tick, run on the UI thread,
 * clears the flag and sends the input at the current index. The page answers through the same
 * handler, and each result is appended to the output list; in recalculate mode the page is
 * reloaded until all inputs have been sent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using EO.WebBrowser;
using BelviLix.Plugins.Application.Eo;
using System.ComponentModel;

namespace BelviLix.Plugins.ELMEVIK.ConnectionModule
{
    public partial class CalcProgramView : Window
    {
        /// <summary>
        /// Values stored in OperMode: insert and update pass the mode string itself to the page's
        /// open function, while recalculate selects the page's recalculate function instead.
        /// </summary>
        public class OperationModes
        {
            public static string Insert = "INS";
            public static string Update = "UPD";
            public static string Recalculate = "RECALC";
        }

        /// <summary>
        /// Name of the global object the page exposes; its functions are fetched from it by script
        /// evaluation in CallJsFunction.
        /// </summary>
        private const string CalcProgJsObject = "shuntopacBelvilixPlugin";
        /// <summary>
        /// Static, so the license and engine are set up once and the one engine is shared by every
        /// instance.
        /// </summary>
        private static bool browserRuntimeInitialized = false;
        private static EO.WebEngine.Engine browserEngine;
        private System.Timers.Timer timer;

        public CalcProgramView(Version pluginVersion, string applicationName)
        {
            if (!browserRuntimeInitialized)
            {
                InitRuntime();
            }

            InitializeComponent();
            this.Title = applicationName + " " + string.Format("{0}.{1}.{2}", pluginVersion.Major, pluginVersion.Minor, pluginVersion.Build);

            SetJavaScriptInitCode("belvilix", "ShuntopacLoaded");
            EOControl.WebView.Engine = browserEngine;
            AddEventHandlers();
        }

        public string OperMode { get; set; }

        public List<string> CalcProgInputList { get; set; }

        public List<string> CalcProgOutputList { get; set; }

        /// <summary>
        /// Index of the next input to send; CallJsFunction increments it before sending, so during
        /// a result callback it equals the number of inputs already sent.
        /// </summary>
        public int ShuntIndex { get; set; }

        /// <summary>
        /// Set by the page's loaded event and cleared by SetTimer and by each sending tick, so each
        /// page load leads to one send.
        /// </summary>
        private bool ShuntopacLoaded { get; set; }

        public void OpenUrl(string url)
        {
            EOControl.WebView.Url = url;
        }

        public void EmptyPage()
        {
            // Loads an empty document, so the window does not show the previous page when it is
            // next shown.
            EOControl.WebView.LoadHtml("<!DOCTYPE html><HTML></HTML>");
        }

        /// <summary>
        /// The flag is cleared first so a loaded event from an earlier page cannot send the new
        /// input. The previous timer is only disabled; the new one ticks every interval
        /// milliseconds until HideBrowserView disables it.
        /// </summary>
        public void SetTimer(double interval)
        {
            ShuntopacLoaded = false;
            if (timer != null)
            {
                timer.Enabled = false;
            }
            timer = new System.Timers.Timer(interval);
            timer.Elapsed += CheckShuntopacLoadedEvent;
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        private static void InitRuntime()
        {
            Runtime.AddLicense(Eo.GetEoLicense());
            browserEngine = EO.WebEngine.Engine.Create(Guid.NewGuid().ToString());
            browserRuntimeInitialized = true;
        }

        private void AddEventHandlers()
        {
            this.EOControl.WebView.JSExtInvoke += this.WebView_JSExtInvokeHandler;
            this.Closing += this.OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled and the window only hidden, so the static instance in
            // ELMEVIKConnectionModule stays reusable; Hide also ends ShowDialog.
            this.Hide();
            e.Cancel = true;
        }

        private void ReloadUrl()
        {
            EOControl.WebView.Reload(true);
        }

        /// <summary>
        /// Result callbacks from the page. Any exception, such as a missing argument or a null
        /// output list, hides the view and so ends the dialog.
        /// </summary>
        private void WebView_JSExtInvokeHandler(object sender, JSExtInvokeArgs e)
        {
            try
            {
                switch (e.FunctionName)
                {
                    case "InsertProduct":
                    case "UpdateProduct":
                        CalcProgOutputList.Add(e.Arguments[0] as string);
                        DialogResult = true;
                        HideBrowserView();
                        break;
                    // Trace with three inputs: after the first send ShuntIndex is 1, and 1 < 3
                    // reloads the page, whose loaded event lets a later tick send input 1; after
                    // the third send it is 3 and the dialog ends.
                    case "RecalculateProduct":
                        CalcProgOutputList.Add(e.Arguments[0] as string);
                        if (ShuntIndex < CalcProgInputList.Count)
                        {
                            ReloadUrl();
                        }
                        else
                        {
                            DialogResult = true;
                            HideBrowserView();
                        }
                        break;
                    case "ShuntopacLoaded":
                        ShuntopacLoaded = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                HideBrowserView();
            }
        }

        /// <summary>
        /// Disabling the timer stops further ticks from sending into a hidden page.
        /// </summary>
        private void HideBrowserView()
        {
            this.Hide();
            this.timer.Enabled = false;
        }

        /// <summary>
        /// One or two arguments are passed on; any other length passes null. Any failure is
        /// rethrown with a fixed message plus the cause, which the timer callback then shows.
        /// </summary>
        private void CallJsFunction(string obj, string funct, string[] args)
        {
            ShuntIndex++;
            try
            {
                JSObject jo = (JSObject)EOControl.WebView.EvalScript(obj);
                JSFunction jf = (JSFunction)EOControl.WebView.EvalScript(obj + "." + funct);

                object[] jArgs = null;

                if (args.Length == 2)
                {
                    jArgs = new object[] { args[0], args[1] };
                }
                else if (args.Length == 1)
                {
                    jArgs = new object[] { args[0] };
                }

                jf.Invoke(jo, jArgs);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to communicate with Shuntopac calculation program.\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Builds script that adds className to the body once the DOM is ready. It also forwards a
        /// document event named eventName to the host through eoapi.extInvoke, using that same
        /// name, which the handler matches.
        /// </summary>
        private void SetJavaScriptInitCode(string className, string eventName)
        {
            string addClass = "document.addEventListener(\"DOMContentLoaded\", function(event) { document.querySelector(\"body\").classList.add(\"" + className + "\"); });";

            string initEvent = "document.addEventListener(\"" + eventName + "\", function (e) { eoapi.extInvoke(\"" + eventName + "\")}, false);";

            EOControl.WebView.JSInitCode = addClass + initEvent;
        }

        /// <summary>
        /// The timer raises this on a thread-pool thread, so the check and the send are passed to
        /// the UI thread, which owns the browser control and sets the loaded flag. A failed send
        /// is shown and ends the dialog.
        /// </summary>
        private void CheckShuntopacLoadedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        CheckShuntopacLoadedEvent(sender, e);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBrowserView();
                    }
                });
                return;
            }

            // Ticks that come before the page has loaded do nothing, and the timer keeps polling.
            if (!ShuntopacLoaded)
            {
                return;
            }

            ShuntopacLoaded = false;
            if (OperMode == OperationModes.Insert || OperMode == OperationModes.Update)
            {
                CallJsFunction(CalcProgJsObject, "open", new string[] { OperMode, CalcProgInputList[ShuntIndex] });
            }
            else if (OperMode == OperationModes.Recalculate)
            {
                CallJsFunction(CalcProgJsObject, "recalculate", new string[] { CalcProgInputList[ShuntIndex] });
            }
        }
    }
}
