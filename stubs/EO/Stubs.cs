// Stand-in for the EO web browser control that CalcProgramView hosts. It is a plain stand-in:
// it renders nothing and runs no page or script, so no page ever calls back into the view.
// Only the members the project calls are here.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.WebBrowser")]

namespace EO.WebEngine
{
    public class Engine
    {
        public static Engine Create(string name)
        {
            return new Engine();
        }
    }
}

namespace EO.WebBrowser
{
    public static class Runtime
    {
        public static void AddLicense(string licenseKey)
        {
        }
    }

    /// <summary>
    /// The WPF element that shows a WebView.
    /// </summary>
    public class WebControl : ContentControl
    {
        public WebView WebView { get; set; }
    }

    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public string FunctionName { get; }

        public object[] Arguments { get; }
    }

    public class WebView
    {
#pragma warning disable 67 // no page runs here to raise it
        public event JSExtInvokeHandler JSExtInvoke;
#pragma warning restore 67

        public EO.WebEngine.Engine Engine { get; set; }

        public string Url { get; set; }

        public string JSInitCode { get; set; }

        public void LoadHtml(string html)
        {
            Url = null;
        }

        public void Reload(bool ignoreCache)
        {
        }

        /// <summary>
        /// With no script engine, every expression evaluates to a function that does nothing.
        /// </summary>
        public object EvalScript(string script)
        {
            return new JSFunction();
        }
    }

    public class JSObject
    {
    }

    public class JSFunction : JSObject
    {
        public object Invoke(JSObject thisArg, params object[] args)
        {
            return null;
        }
    }
}
