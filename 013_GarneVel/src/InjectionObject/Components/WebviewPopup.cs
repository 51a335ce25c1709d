/*
 * Wraps two WPF WebView2 controls, a header strip and a main popup, as a COM-visible object that
 * script callers drive through Create, Show, Hide, Close, Navigate and similar calls. Each public
 * UI call queues its work with VantageUiDispatcher.Run, then answers the caller by passing an
 * empty string to COMHelper.InvokeJsCallBack. Events flow back the other way through
 * DispatchEvent. A close button injected into the header posts a message that becomes an
 * EventTriggered event. Navigation on the popup becomes NavigationStarting and navigationCompleted
 * events. The constructor attaches navigation handlers only if the popup's CoreWebView2 is already
 * initialized, so the controls must be ready before CreateInstance.
 */
using GarneVel.Dependency;
using GarneVel.InjectionObject.Components.Shared;
using GarneVel.Utilities.COM;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities;
using System;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// Exposed to COM without a generated class interface; callers pass opaque callback objects,
    /// which each method hands back to COMHelper.InvokeJsCallBack.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class WebviewPopup : EventListener
    {
        /// <summary>
        /// Raised by Show with true and by Hide or Close with false; the sender is always the popup
        /// control, not this object.
        /// </summary>
        public EventHandler<bool> VisibilityChanged;
        public object NavigationStartingCallback;
        public object NavigationCompletedCallback;
        public object EventTriggeredCallback;
        const int CornerRadius = 20;
        public event EventHandler<string> WebviewFunctionCalled;
        /// <summary>
        /// Hosts the injected close button; its web messages are only listened to after Create
        /// runs.
        /// </summary>
        private WebView2 _webViewPopupHeader;
        private WebView2 _webViewPopup;

        /// <summary>
        /// A null control is logged but not rejected, so every later member guards each control
        /// with a null check instead of assuming both exist.
        /// </summary>
        private WebviewPopup(WebView2 webViewPopupHeader, WebView2 webViewPopup)
        {
            if (webViewPopupHeader == null || webViewPopup == null)
            {
                LogUtil.Logger.Error("webViewPopupHeader || webViewPopup cannot be null.");
            }

            _webViewPopupHeader = webViewPopupHeader;
            _webViewPopup = webViewPopup;

            if (webViewPopup != null)
            {
                _webViewPopup.SizeChanged += WebViewPopup_SizeChanged;
            }

            if (webViewPopupHeader != null)
            {
                _webViewPopupHeader.SizeChanged += WebViewPopupHeader_SizeChanged;
            }
            // CoreWebView2 stays null until the control has finished initializing, so a popup
            // passed in before that never gets these navigation or message handlers.
            if (_webViewPopup?.CoreWebView2 != null)
            {
                _webViewPopup.CoreWebView2.NavigationStarting += WebView_NavigationStarting;
                _webViewPopup.CoreWebView2.NavigationCompleted += WebView_NavigationCompleted;
                _webViewPopup.CoreWebView2.WebMessageReceived += WebViewPopup_WebMessageReceived;
            }
        }

        public static WebviewPopup CreateInstance(WebView2 webViewPopupHeader, WebView2 webViewPopup)
        {
            return new WebviewPopup(webViewPopupHeader, webViewPopup);
        }

        public void Create(string borderDom, object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (_webViewPopup != null)
                {
                    // Losing focus on the popup hands focus to the header. Each call to Create
                    // subscribes again, so repeated calls stack extra handlers.
                    _webViewPopup.LostFocus += (s, e) =>
                    {
                        _webViewPopupHeader?.Focus();
                    };
                }
                if (_webViewPopupHeader?.CoreWebView2 != null)
                {
                    _webViewPopupHeader.CoreWebView2.WebMessageReceived += WebViewPopupHeader_WebMessageReceived;

                    // Appends an absolutely positioned close button to the header page and hides
                    // the page's scrollbars. Both a click and the Enter key (keyCode 13) post the
                    // string 'btnClose' back to the host.
                    string script = "const div = document.createElement('div'); " +
                        "div.innerHTML = \"<div><style>.close{ color: rgb(102, 116, 129); float: right; margin-top: -8px; font-size: 32px; }" +
                        ".close:hover, .close:focus { color: rgb(74, 128, 253); text-decoration: none; cursor: pointer; }" +
                        "}</style></div>" +
                        "<div id='btnClose' role='button' tabindex='0' aria-label='close' style='position: absolute; right: 1px; top: 1px; height: 20px; padding: 9px 16px; background-color: white;'>" +
                        "<span class='close' id='txtClose' aria-hidden='true'>&times;</span></div></div>\"; " +
                        "document.body.appendChild(div); " +
                        "document.querySelector('body').style.overflow='hidden'; " +
                        "document.getElementById('btnClose').onclick = " +
                        "function() {" +
                        "window.chrome.webview.postMessage('btnClose');" +
                        "}; " +
                        "document.getElementById('btnClose').onkeypress = function(event) {" +
                        " event.preventDefault(); if(event.keyCode === 13) window.chrome.webview.postMessage('btnClose');}";
                    // Not awaited, so the result callback below can fire before the script has run
                    // in the header.
                    _webViewPopupHeader.CoreWebView2.ExecuteScriptAsync(script);
                }
                // The empty string is the reply even when the header was not ready and no button
                // was injected.
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
            }, null);
        }

        public void Show(object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (_webViewPopupHeader != null)
                {
                    // Both controls end up Visible. Passing through Collapsed means the property
                    // changes twice even when the control was already visible.
                    _webViewPopupHeader.Visibility = Visibility.Visible;
                    _webViewPopupHeader.Visibility = Visibility.Collapsed;
                    _webViewPopupHeader.Visibility = Visibility.Visible;
                }
                if (_webViewPopup != null)
                {
                    _webViewPopup.Visibility = Visibility.Visible;
                    _webViewPopup.Visibility = Visibility.Collapsed;
                    _webViewPopup.Visibility = Visibility.Visible;
                }
                // The caller is answered before VisibilityChanged listeners run.
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
                VisibilityChanged?.Invoke(_webViewPopup, true);
            }, null);
        }

        public void Hide(object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (_webViewPopupHeader != null)
                {
                    _webViewPopupHeader.Visibility = Visibility.Collapsed;
                }
                if (_webViewPopup != null)
                {
                    _webViewPopup.Visibility = Visibility.Collapsed;
                }
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
                VisibilityChanged?.Invoke(_webViewPopup, false);
            }, null);
        }

        /// <summary>
        /// Performs the same steps as Hide: both controls are collapsed, not disposed, and can be
        /// shown again.
        /// </summary>
        public void Close(object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (_webViewPopupHeader != null)
                {
                    _webViewPopupHeader.Visibility = Visibility.Collapsed;
                }
                if (_webViewPopup != null)
                {
                    _webViewPopup.Visibility = Visibility.Collapsed;
                }
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
                
                VisibilityChanged?.Invoke(_webViewPopup, false);
            }, null);
        }

        /// <summary>
        /// Lets a COM caller push an event through the same DispatchEvent path used by the web
        /// message and navigation handlers; the return value is always empty.
        /// </summary>
        public string RaiseEvent(string eventName, string eventArgString)
        {
            DispatchEvent(eventName, eventArgString);
            return string.Empty;
        }

        /// <summary>
        /// Builds a call expression from JSON-encoded arguments. For example, functionName "f" with
        /// parameters "a" and 1 gives f("a", 1); and no parameters gives f();. The result is the
        /// JSON text that ExecuteScriptAsync returns, or an empty string when webView2 is null.
        /// </summary>
        public async Task<string> ExecuteScriptFunctionAsync(WebView2 webView2, string functionName, params object[] parameters)
        {
            if (webView2 != null)
            {
                string script = functionName + "(";
                for (int i = 0; i < parameters.Length; i++)
                {
                    script += JsonConvert.SerializeObject(parameters[i]);
                    if (i < parameters.Length - 1)
                    {
                        script += ", ";
                    }
                }
                script += ");";
                return await webView2.ExecuteScriptAsync(script);
            }

            return string.Empty;
        }

        public void Navigate(string url, object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                LogUtil.Logger.Trace("[WV][lid] Navigation Start");
                if (_webViewPopup?.CoreWebView2 != null)
                {
                    _webViewPopup.CoreWebView2.Navigate(url);
                }
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
            }, null);
        }

        public void SetFocus(string id, object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                _webViewPopup?.Focus();
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
            }, null);
        }

        /// <summary>
        /// Only answers the callback on the UI dispatcher; id and show are not read.
        /// </summary>
        public void ChangeVisibility(string id, bool show, object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
            }, null);
        }

        /// <summary>
        /// Like ChangeVisibility, this only answers the callback; id and display are not read.
        /// </summary>
        public void ChangeDisplay(string id, string display, object resultCallback)
        {
            VantageUiDispatcher.Run(() =>
            {
                COMHelper.InvokeJsCallBack(resultCallback, string.Empty);
            }, null);
        }

        /// <summary>
        /// A new document drops listeners added to the previous one, so this runs again after each
        /// successful navigation.
        /// </summary>
        private async Task HandleKeyPressInWebView()
        {
            try
            {
                // On Tab (keyCode 9), focus leaving emailUserNextBtn scrolls the first element
                // with that class list to its bottom, and focus leaving toLogin scrolls it back to
                // the top.
                string script = @"
                    window.addEventListener(""keydown"", event => {
                        if (event.keyCode === 9 && document.activeElement.id === ""emailUserNextBtn"") {
                            const dom = document.getElementsByClassName(""contentWrap registerClass registerClass1"")[0];
                            if (dom)
                            {
                                dom.scrollTop = dom.scrollHeight - dom.clientHeight;
                            }
                        } else if (event.keyCode === 9 && document.activeElement.id === ""toLogin"") {
                            const dom = document.getElementsByClassName(""contentWrap registerClass registerClass1"")[0];
                            if (dom)
                            {
                                dom.scrollTop = 0;
                            }
                        }
                    });
                ";
                // The script goes through ExecuteScriptFunctionAsync as a single JSON string
                // argument to eval, which quotes and escapes it.
                await ExecuteScriptFunctionAsync(_webViewPopup, "eval", script);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so navigationCompleted has already been dispatched
                // regardless of the outcome here.
                LogUtil.Logger.Error(ex.Message);
            }
        }

        private void WebViewPopup_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
        }

        private void WebViewPopupHeader_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Any message containing the text btnClose counts as a close click, not only an exact
            // match.
            string message = e.TryGetWebMessageAsString();
            if (!string.IsNullOrEmpty(message))
            {
                if (message.Contains("btnClose"))
                {
                    var args = "{\"id\":\"btnClose\",\"event\":\"click\"}";
                    DispatchEvent("EventTriggered", args);
                }
            }
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            LogUtil.Logger.Trace("[WV][lid]Navigation starting");
            // Blank-page navigations are filtered out so listeners only see real URLs.
            if (!e.Uri.Equals("about:blank", StringComparison.CurrentCultureIgnoreCase))
            {
                DispatchEvent("NavigationStarting", e.Uri);
            }
        }
        private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            LogUtil.Logger.Trace("[WV][lid]Navigation Completed");
            dynamic obj = new ExpandoObject();
            // Source is read from the sending CoreWebView2; a different sender type yields an
            // empty url.
            obj.url = (sender as CoreWebView2)?.Source ?? string.Empty;
            obj.status = e.HttpStatusCode;

            try
            {
                if (_webViewPopup?.CoreWebView2 != null)
                {
                    // ExecuteScriptAsync returns the page markup as a JSON string literal, so
                    // deserializing it to string removes the surrounding quotes and escapes.
                    var html = await _webViewPopup.CoreWebView2.ExecuteScriptAsync("document.documentElement.outerHTML");
                    obj.content = System.Text.Json.JsonSerializer.Deserialize<string>(html) ?? string.Empty;
                    // When the popup's CoreWebView2 is null, content and isSuccess are never set,
                    // and the dispatched JSON carries only url and status.
                    obj.isSuccess = e.IsSuccess;
                }
            }
            catch (Exception ex)
            {
                // A script or parse failure is reported as a failed load with the exception
                // message as content, even if the navigation itself succeeded.
                obj.content = ex.Message;
                obj.isSuccess = false;
                LogUtil.Logger.Error(ex.Message);
            }

            DispatchEvent("navigationCompleted", JsonConvert.SerializeObject(obj));
            if(e.IsSuccess)
            {
                await this.HandleKeyPressInWebView();
            }
        }

        private void HostPage_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only focus arriving from an element named "webview" moves keyboard focus into the
            // popup.
            if((e.OriginalSource as FrameworkElement)?.Name == "webview")
            {
                Keyboard.Focus(_webViewPopup);
            }
        }

        /// <summary>
        /// Detaches the popup's navigation and focus handlers; visibility is left unchanged.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            if (_webViewPopup?.CoreWebView2 != null)
            {
                _webViewPopup.CoreWebView2.NavigationStarting -= WebView_NavigationStarting;
                _webViewPopup.CoreWebView2.NavigationCompleted -= WebView_NavigationCompleted;
            }
            if (_webViewPopup != null) 
            {
                _webViewPopup.GotFocus -= HostPage_GotFocus;
            }
        }

        /// <summary>
        /// Builds the payload with backticks turned into double quotes. For example, funcName "f"
        /// and args "x" give {"function":"f","args":"x"}. The handlers run on a thread-pool thread,
        /// not the UI thread, and the result is always empty.
        /// </summary>
        private async Task<string> InvokeJsFunction(string funcName, string args)
        {
            return await Task.Run(() =>
            {
                WebviewFunctionCalled?.Invoke(this, ("{" +
                    $"`function`:`{funcName}`," +
                    $"`args`:`{args}`" +
                    "}").Replace('`', '\"')
                );

                return string.Empty;
            });
        }

        private void WebViewPopupHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void WebViewPopup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
