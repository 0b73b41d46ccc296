// The platform's stand-in for the app's screen: it shows the current page as text, numbers each control, and does
// what a finger would do to it. The console (Program) and the tests drive the app through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Provider.Host
{
    public class AppHost
    {
        /// <summary>
        /// One numbered line of the rendered screen: the object a command acts on and, for a list
        /// row, the ListView and position that a tap reports back through.
        /// </summary>
        private class Control
        {
            public object Target;
            public ListView List;
            /// <summary>
            /// Group stays -1 for rows of an ungrouped list and for everything outside a list, and
            /// Index is then the flat row index. In a grouped list the two hold the group number
            /// and the row within it, as NotifyRowTapped takes them.
            /// </summary>
            public int Group = -1, Index;
        }

        /// <summary>
        /// An alert, action sheet or prompt that the app is awaiting. It stays in dialogs until the
        /// console answers it, and Answer completes the app's await.
        /// </summary>
        private class Dialog
        {
            public string Text;
            public string[] Answers;
            public Action<string> Answer;
        }

        /// <summary>
        /// Both lookups include NonPublic as well as Public, so the members are found whatever
        /// their access. Settle uses the first on every round, and Tap uses the second for cells
        /// outside a list.
        /// </summary>
        private static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        private static readonly MethodInfo cellTapped = typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// Rebuilt by every Render: entry k-1 is the control printed as [k], so a number is only
        /// meaningful against the screen that was rendered last.
        /// </summary>
        private readonly List<Control> controls = new List<Control>();
        /// <summary>
        /// Open dialogs in arrival order. Render lists them in this order, and answer always takes
        /// the last one.
        /// </summary>
        private readonly List<Dialog> dialogs = new List<Dialog>();
        /// <summary>
        /// The pages that were last sent Appearing. Settle compares this list with Visible() to
        /// decide which pages get Appearing or Disappearing.
        /// </summary>
        private List<Page> shown = new List<Page>();
        /// <summary>
        /// NavigationPages whose PushRequested is already hooked. HashSet.Add returns false for one
        /// already present, so no page is hooked twice.
        /// </summary>
        private readonly HashSet<NavigationPage> animated = new HashSet<NavigationPage>();
        private readonly int quietMs;

        public App App { get; private set; }

        public UiThread Ui => Platform.Ui;

        /// <summary>Starts the app on a data folder, as the platform does: services, new App(), OnStart, first page shown.</summary>
        public AppHost(string dataFolder, int quietMs = 250)
        {
            this.quietMs = quietMs;
            Platform.Init(dataFolder);
            Ui.Invoke(() =>
            {
                // The handlers subscribe with this host as subscriber, so Stop removes exactly
                // these and a later AppHost does not record each dialog twice. They only record
                // the dialog, and the app's await stays pending until an answer command. For an
                // alert with no Cancel button any answer accepts; otherwise only the Accept text,
                // ignoring case, gives true. On OK/Cancel, "answer ok" gives true and "answer no"
                // gives false.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => dialogs.Add(new Dialog
                {
                    Text = "ALERT " + a.Title + ": " + a.Message,
                    Answers = new[] { a.Accept, a.Cancel }.Where(x => x != null).ToArray(),
                    Answer = text => a.SetResult(a.Cancel == null || string.Equals(text, a.Accept, StringComparison.OrdinalIgnoreCase)),
                }));
                // The buttons come first, then destruction and cancel, with nulls dropped, so
                // "answer 1" chooses the first ordinary button; the chosen text goes back
                // unchanged.
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) => dialogs.Add(new Dialog
                {
                    Text = "SHEET " + a.Title,
                    Answers = a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).Where(x => x != null).ToArray(),
                    Answer = text => a.SetResult(text),
                }));
                // A prompt's answer is the typed text itself. Only text equal to the Cancel label
                // gives null, and Do skips the number-to-label lookup for prompts, so "answer 2"
                // returns "2".
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) => dialogs.Add(new Dialog
                {
                    Text = "PROMPT " + a.Title + ": " + a.Message + " (answer with the text)",
                    Answers = new[] { a.Accept, a.Cancel },
                    Answer = text => a.SetResult(text == a.Cancel ? null : text),
                }));
                Platform.Generation++;
                // The app is built on the UI thread, so its constructor and the awaits it starts
                // run under the UI SynchronizationContext.
                App = new App();
                // A new main page takes the whole screen: a renderer drops the modal pages that were over the old one.
                App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(App.MainPage))
                        while (App.MainPage.Navigation.ModalStack.Count > 0) App.MainPage.Navigation.PopModalAsync(false);
                };
                App.SendStart();
            });
            // Settling after OnStart makes the first page receive Appearing, and lets its startup
            // work finish before the constructor returns.
            Settle();
        }

        /// <summary>Ends the app's session: unsubscribes this host's dialogs (the next AppHost is a restart).</summary>
        public void Stop()
        {
            Ui.Invoke(() =>
            {
                // Sleep is sent before the unsubscribes, so a dialog raised while going to sleep
                // is still recorded. WaitIdle then lets the sleep work run out.
                App.SendSleep();
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            });
            Ui.WaitIdle(quietMs);
        }

        /// <summary>The current screen as text.</summary>
        public string Screen => Ui.Invoke(Render);

        /// <summary>The page on top: popup, else modal, else the navigation page's current page.</summary>
        public Page Top => Ui.Invoke(() => Visible().LastOrDefault());

        /// <summary>Runs one console command and returns what it printed (an error, or nothing).</summary>
        public string Run(string line)
        {
            // The split yields at most three parts, so the last keeps its inner spaces: "type 4
            // John  Smith" gives "type", "4", "John  Smith". Blank or null input prints nothing.
            var parts = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            // wait sleeps the calling thread, not the UI thread, so the app's timers and queued
            // work keep running meanwhile. An unparsable number skips the sleep, and the command
            // still settles.
            if (parts[0] == "wait" && parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            }
            string result;
            try
            {
                // A touch: the platform's part of the app lock is to restart its countdown.
                result = Ui.Invoke(() =>
                {
                    if (parts[0] != "wait") AppLocker.Instance.ResetTimer();
                    return Do(parts);
                });
            }
            catch (Exception e)
            {
                // An exception from the command, rethrown on this thread by Invoke, becomes a
                // printed line starting with "!" instead of ending the session.
                result = "! " + e.Message;
            }
            // Settle runs after every command, failed ones too, so the next Screen shows the pages
            // as they stand after the app has reacted.
            Settle();
            return result;
        }

        /// <summary>
        /// Commands that need no control are handled first. The rest take a control number or text
        /// in p[1] and their argument in p[2].
        /// </summary>
        private string Do(string[] p)
        {
            // Joins the parts from index from onward. With the three-part split, Rest(1) for
            // "answer yes please" gives "yes please".
            string Rest(int from) => string.Join(" ", p.Skip(from));
            switch (p[0])
            {
                case "answer":
                    if (dialogs.Count == 0) return "no alert is open";
                    var dialog = dialogs[dialogs.Count - 1];
                    var text = Rest(1);
                    // A number from 1 to the answer count picks that answer's label, so "answer 2"
                    // on an OK/Cancel alert sends "Cancel". Any other text is passed as typed.
                    if (int.TryParse(text, out var n) && n >= 1 && n <= dialog.Answers.Length && !dialog.Text.StartsWith("PROMPT")) text = dialog.Answers[n - 1];
                    // The dialog is removed before its answer runs, so a dialog that the answer
                    // itself raises becomes the new last one.
                    dialogs.Remove(dialog);
                    dialog.Answer(text);
                    return "";
                case "back":
                    return Back();
                case "sleep":
                    App.SendSleep();
                    return "";
                case "resume":
                    App.SendResume();
                    return "";
                case "wait":
                    return "";
            }
            // Find returns 0 when nothing matches, and that falls into the usage message just like
            // a missing or out-of-range number.
            var number = p.Length < 2 ? 0 : Find(p[1]);
            if (number < 1 || number > controls.Count)
                return "usage: tap N | type N TEXT | pick N ROW | sign N | back | answer TEXT | sleep | resume | wait SECONDS | quit";
            var c = controls[number - 1];
            switch (p[0])
            {
                case "tap": return Tap(c);
                case "type": return Type(c.Target, Rest(2));
                case "pick": return Pick(c.Target, Rest(2));
                case "sign":
                    if (!(c.Target is SignaturePad pad)) return "not a signature pad";
                    Renderers.Sign(pad);
                    return "";
            }
            // Reached only when a valid control was given but the command word matches none of the
            // cases.
            return "unknown command " + p[0];
        }

        /// <summary>A control by its number, or the first one whose line shows the text.</summary>
        private int Find(string what)
        {
            // A number is taken as it stands and is checked against the controls of the last
            // render.
            if (int.TryParse(what, out var number)) return number;
            // Any other text renders the screen anew, which renumbers the controls. The first line
            // that carries a "[N] " tag and contains the text, ignoring case, gives N: "save"
            // against "  [3] (Save)" returns 3.
            var line = Render().Split('\n').FirstOrDefault(l => l.Contains("] ") && l.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
            return line == null ? 0 : int.Parse(line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1));
        }

        /// <summary>
        /// Cases are tried in order. A cell inside a ListView reports through the list, while
        /// SwitchCell, EntryCell and other cells are handled on their own only outside a list, such
        /// as in a TableView.
        /// </summary>
        private string Tap(Control c)
        {
            switch (c.Target)
            {
                case ToolbarItem item: ((IMenuItemController)item).Activate(); break;
                // Tab lines are numbered with the child page itself, so a Page target always means
                // selecting that tab in its parent.
                case Page tab: ((MultiPage<Page>)tab.Parent).CurrentPage = tab; break;
                case Cell cell when c.List != null:
                    if (c.Group >= 0) c.List.NotifyRowTapped(c.Group, c.Index, cell); else c.List.NotifyRowTapped(c.Index, cell);
                    break;
                case SwitchCell cell: cell.On = !cell.On; break;
                case EntryCell cell: cell.SendCompleted(); break;
                case Cell cell: cellTapped.Invoke(cell, null); break;
                case Button button: button.SendClicked(); break;
                case ImageButton imageButton: ((IButtonController)imageButton).SendClicked(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox box: box.IsChecked = !box.IsChecked; break;
                case SearchBar bar: bar.OnSearchButtonPressed(); break;
                case Entry entry: entry.SendCompleted(); break;
                // Only views not matched above reach this check. A disabled view with tap gestures
                // answers "disabled" without firing them.
                case View view when !view.IsEnabled: return "disabled";
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // ToList copies the recognizers, so a handler that changes them does not break
                    // the loop. Every TapGestureRecognizer on the view fires.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    break;
                default: return "nothing to tap there";
            }
            return "";
        }

        /// <summary>
        /// Dates and times are parsed with the invariant culture, so the yyyy-MM-dd form that the
        /// screen prints works, as do times like 14:30. A value that cannot be parsed throws, and
        /// Run prints the error.
        /// </summary>
        private static string Type(object target, string text)
        {
            switch (target)
            {
                case InputView input: input.Text = text; break;
                case EntryCell cell: cell.Text = text; break;
                case DatePicker picker: picker.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                case DatePickerView view: view.SelectedDate = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                case TimePicker picker: picker.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture); break;
                default: return "nothing to type into there";
            }
            return "";
        }

        private static string Pick(object target, string row)
        {
            if (!(target is Picker picker)) return "not a picker";
            // A number is a zero-based row, matching the "i=" list the screen prints. Other text
            // is looked up as an item, so an item whose text is a number can only be reached by
            // its index.
            var index = int.TryParse(row, out var i) ? i : picker.Items.IndexOf(row);
            if (index < 0 || index >= picker.Items.Count) return "no such row";
            picker.SelectedIndex = index;
            return "";
        }

        /// <summary>
        /// Handles the back button from the top down: the top popup first, then the top modal, then
        /// the current page's own native handler, and last the main page.
        /// </summary>
        private string Back()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                // A popup that does not handle back is popped without animation.
                if (!popups.Last().SendBackButtonPressed()) PopupNavigation.Instance.PopAsync(false);
                return "";
            }
            var modals = App.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                // A page that does not handle back (the keypad) stays: the activity takes it and the app goes to sleep.
                if (!modals.Last().SendBackButtonPressed()) App.SendSleep();
                return "";
            }
            // The platform's back button: the sign-in/out tabs check the exit PIN in OnNativeBackButtonPressed.
            var current = (App.MainPage as NavigationPage)?.CurrentPage;
            // The method is looked up by name on the runtime type. Any current page with a public
            // parameterless OnNativeBackButtonPressed therefore takes the back button instead of
            // the navigation page.
            var native = current?.GetType().GetMethod("OnNativeBackButtonPressed");
            if (native != null)
            {
                native.Invoke(current, null);
                return "";
            }
            // With nothing left to pop, the main page's answer decides between silence and the
            // "(nothing to go back to)" message.
            return App.MainPage.SendBackButtonPressed() ? "" : "(nothing to go back to)";
        }

        /// <summary>Waits for the app to go quiet, sending Appearing/Disappearing as pages come and go, as a renderer does.</summary>
        public void Settle()
        {
            // At most ten rounds run, so a page that keeps replacing itself cannot hold the host.
            // Each round waits for quiet and then sends events for what changed, and the loop ends
            // on the first round with no change.
            for (var round = 0; round < 10; round++)
            {
                Ui.WaitIdle(quietMs);
                var changed = Ui.Invoke(() =>
                {
                    var now = Visible();
                    // A renderer's push animates: the app's await of PushAsync ends a moment later, not at once.
                    foreach (INavigationPageController nav in now.OfType<NavigationPage>().Where(x => animated.Add(x)))
                        nav.PushRequested += (s, a) =>
                        {
                            // A push that is not animated keeps its own task. An animated push's
                            // task completes from a later item on the UI queue, so the awaiting
                            // code resumes only after the work queued before it.
                            if (!a.Animated) return;
                            var animation = new System.Threading.Tasks.TaskCompletionSource<bool>();
                            Ui.Enqueue(() => animation.SetResult(true));
                            a.Task = animation.Task;
                        };
                    // A page shows its alerts only once a renderer has taken it on.
                    foreach (var page in now.Concat(now.SelectMany(x => x.Navigation.NavigationStack)).Where(x => x != null && !(bool)platformEnabled.GetValue(x)).ToList())
                        platformEnabled.SetValue(page, true);
                    // Disappearing goes to the leaving pages before Appearing goes to the new
                    // ones. Pages present in both lists get neither.
                    var gone = shown.Where(x => !now.Contains(x)).ToList();
                    var come = now.Where(x => !shown.Contains(x)).ToList();
                    shown = now;
                    gone.ForEach(x => x.SendDisappearing());
                    come.ForEach(x => x.SendAppearing());
                    // A crop page that appears is answered at once with its whole image and
                    // closed, and the next round sends it Disappearing.
                    come.OfType<ImageCropPage>().ToList().ForEach(Renderers.Crop);
                    return gone.Count + come.Count > 0;
                });
                if (!changed) break;
            }
        }

        /// <summary>
        /// Builds the chain of visible pages from the outside in: the top modal or the main page,
        /// then each container's current child, then the popups. The last entry is therefore the
        /// top page, for example the current tab of a TabbedPage inside the main NavigationPage, or
        /// the top popup when one is open.
        /// </summary>
        private List<Page> Visible()
        {
            var list = new List<Page>();
            // When App.MainPage is null, the list holds only the popups.
            var modals = App.MainPage?.Navigation.ModalStack;
            var page = modals != null && modals.Count > 0 ? modals.Last() : App.MainPage;
            while (page != null)
            {
                list.Add(page);
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is MultiPage<Page> multi ? multi.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail : null;
            }
            list.AddRange(PopupNavigation.Instance.PopupStack);
            return list;
        }

        /// <summary>
        /// Numbers controls in print order starting at 1, so the screen text and the controls list
        /// stay in step. Toolbar items and tabs come before the page body, and open dialogs come
        /// last.
        /// </summary>
        private string Render()
        {
            controls.Clear();
            var sb = new StringBuilder();
            var pages = Visible();
            var top = pages.LastOrDefault();
            if (top == null) return "(no page)";
            sb.AppendLine("=== " + Describe(top));
            // The toolbar items of every page in the chain are listed, so those of a navigation
            // page and of its current page both show.
            var toolbar = pages.SelectMany(x => x.ToolbarItems).ToList();
            foreach (var item in toolbar) sb.AppendLine(Number(item) + "toolbar " + item.Text);
            var tabs = pages.OfType<MultiPage<Page>>().LastOrDefault();
            // The innermost tabbed page's tabs are left out while a popup is on top.
            if (tabs != null && !(top is Rg.Plugins.Popup.Pages.PopupPage))
            {
                foreach (var tab in tabs.Children) sb.AppendLine(Number(tab) + "tab " + tab.Title + (tab == tabs.CurrentPage ? " (current)" : ""));
            }
            Walk(top, sb, 1);
            // Dialog lines carry no number; the answer command answers them.
            foreach (var d in dialogs) sb.AppendLine(">>> " + d.Text + "  [answer: " + string.Join(" | ", d.Answers) + "]");
            return sb.ToString();
        }

        private static string Describe(Page page) => (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + "(" + page.GetType().Name + ")";

        /// <summary>
        /// Records the target and returns its tag. The count after adding is the 1-based number, so
        /// the first call of a render returns "[1] ".
        /// </summary>
        private string Number(object target, ListView list = null, int group = -1, int index = 0)
        {
            controls.Add(new Control { Target = target, List = list, Group = group, Index = index });
            return "[" + controls.Count + "] ";
        }

        /// <summary>
        /// A hidden element is skipped along with all its children. Leaf controls print one line
        /// and return. Any other element prints a "(tap)" line if it has tap gestures and then
        /// walks its logical children, one level deeper only when that line was printed.
        /// </summary>
        private void Walk(Element e, StringBuilder sb, int depth)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            var pad = new string(' ', depth * 2);
            var tappable = e is View tv && tv.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            // Numbers the element only when it is tappable, so plain labels and images take no
            // number.
            string Tag() => tappable ? Number(e) : "";
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    // Blank labels are dropped unless tappable, so a tappable empty label still
                    // gets a numbered line.
                    if (!string.IsNullOrWhiteSpace(text) || tappable) sb.AppendLine(pad + Tag() + text);
                    return;
                case Button button:
                    sb.AppendLine(pad + Number(e) + "(" + (button.Text ?? Source(button.ImageSource)) + ")" + (button.IsEnabled ? "" : " disabled"));
                    return;
                case ImageButton imageButton:
                    sb.AppendLine(pad + Number(e) + "(" + Source(imageButton.Source) + ")");
                    return;
                case Image image:
                    // An image without a tap gesture prints nothing.
                    if (tappable) sb.AppendLine(pad + Tag() + "<" + Source(image.Source) + ">");
                    return;
                case SearchBar bar:
                    sb.AppendLine(pad + Number(e) + "search: " + (bar.Text ?? "") + " (" + bar.Placeholder + ")");
                    return;
                case Entry entry:
                    // A password entry shows one star per character, so its length is visible but
                    // its text is not.
                    sb.AppendLine(pad + Number(e) + "entry " + (entry.Placeholder ?? "") + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text));
                    return;
                case Editor editor:
                    sb.AppendLine(pad + Number(e) + "editor: " + editor.Text);
                    return;
                case Switch toggle:
                    sb.AppendLine(pad + Number(e) + "switch " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case CheckBox box:
                    sb.AppendLine(pad + Number(e) + "check " + (box.IsChecked ? "[x]" : "[ ]"));
                    return;
                case Picker picker:
                    // Items print as index=text, the same indexes that pick takes.
                    sb.AppendLine(pad + Number(e) + "picker " + picker.Title + ": " + picker.SelectedItem + "  (" + string.Join(" | ", picker.Items.Select((x, i) => i + "=" + x)) + ")");
                    return;
                case DatePicker date:
                    sb.AppendLine(pad + Number(e) + "date " + date.Date.ToString("yyyy-MM-dd"));
                    return;
                case DatePickerView dateView:
                    sb.AppendLine(pad + Number(e) + "date " + dateView.SelectedDate.ToString("yyyy-MM-dd"));
                    return;
                case TimePicker time:
                    sb.AppendLine(pad + Number(e) + "time " + time.Time);
                    return;
                case SignaturePad signature:
                    // The first time a pad is shown, Attach also installs its blank check and its
                    // image saving.
                    sb.AppendLine(pad + Number(e) + "signature pad (" + Renderers.Attach(signature) + " strokes)");
                    return;
                case WebView web:
                    // The first time an address is seen, Load may fetch it over the network during
                    // this render.
                    sb.AppendLine(pad + "web " + Renderers.Load(web));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) sb.AppendLine(pad + "(loading...)");
                    return;
                case ListView list:
                    WalkList(list, sb, depth);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) sb.AppendLine(pad + "-- " + section.Title);
                        foreach (var cell in section) WalkCell(cell, Number(cell), sb, depth + 1);
                    }
                    return;
            }
            // The line repeats the texts of the labels inside, and the children are still walked
            // below it.
            if (tappable) sb.AppendLine(pad + Tag() + "(tap) " + string.Join(" | ", Texts(e)));
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Walk(child, sb, depth + (tappable ? 1 : 0));
        }

        /// <summary>
        /// Rows are read from the templated items, which are the cells the ListView built from its
        /// items. Each row's number carries the list and its position, for Tap to report back.
        /// </summary>
        private void WalkList(ListView list, StringBuilder sb, int depth)
        {
            var pad = new string(' ', depth * 2);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.Header is Element header) Walk(header, sb, depth);
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    var head = group.HeaderContent;
                    // A group without header content is titled by its binding context's ToString.
                    // A group with header content uses that header's label texts, and the header's
                    // controls are numbered below it.
                    sb.AppendLine(pad + "-- " + (head == null ? group.BindingContext?.ToString() : string.Join(" | ", Texts(head))));
                    if (head is ViewCell vc) WalkInner(vc.View, sb, depth + 1);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var cell = group[i];
                        WalkCell(cell, Number(cell, list, g, i), sb, depth + 1);
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var cell = items[i];
                    WalkCell(cell, Number(cell, list, -1, i), sb, depth + 1);
                }
            }
            // An empty list still gets a line of its own.
            if (items.Count == 0) sb.AppendLine(pad + "(empty list)");
            if (list.Footer is Element footer) Walk(footer, sb, depth);
        }

        /// <summary>
        /// SwitchCell and EntryCell print their own state. Every other cell prints its texts on one
        /// line and, for a ViewCell, lists its controls below.
        /// </summary>
        private void WalkCell(Cell cell, string number, StringBuilder sb, int depth)
        {
            var pad = new string(' ', depth * 2);
            switch (cell)
            {
                case SwitchCell s:
                    sb.AppendLine(pad + number + s.Text + ": switch " + (s.On ? "on" : "off"));
                    return;
                case EntryCell entry:
                    sb.AppendLine(pad + number + entry.Label + ": " + entry.Text + " (type to change)");
                    return;
            }
            sb.AppendLine(pad + number + "row: " + string.Join(" | ", Texts(cell)));
            if (cell is ViewCell viewCell) WalkInner(viewCell.View, sb, depth + 1);
        }

        // The controls inside a row, numbered on their own; the row's labels were already printed.
        private void WalkInner(Element e, StringBuilder sb, int depth)
        {
            if (e == null || (e is VisualElement v && !v.IsVisible)) return;
            var pad = new string(' ', depth * 2);
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                sb.AppendLine(pad + Number(e) + "(tap) " + (e is Image image ? "<" + Source(image.Source) + "> " : "") + string.Join(" | ", Texts(e)) + (view.IsEnabled ? "" : " disabled"));
                return;
            }
            // Labels and images are already part of the row's text line, so they are skipped here;
            // a tappable one was handled above.
            if (e is Label || e is Image || e is ActivityIndicator) return;
            // Non-container views such as buttons and entries go through Walk, which numbers them.
            // Layouts and ContentViews are searched further.
            if (e is View && !(e is Layout) && !(e is ContentView))
            {
                Walk(e, sb, depth);
                return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) WalkInner(child, sb, depth);
        }

        /// <summary>
        /// Collects label texts in tree order and skips hidden elements. Newlines become spaces so
        /// that each row stays on one line, and buttons give no text because Walk prints them
        /// itself.
        /// </summary>
        private static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text)) yield return text.Replace("\n", " ");
                    yield break;
                case TextCell cell:
                    // A TextCell gives "Text / Detail", or only Text when the detail is empty.
                    yield return cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail);
                    yield break;
                case ViewCell viewCell:
                    foreach (var t in Texts(viewCell.View)) yield return t;
                    yield break;
                case Button button:
                    yield break;
            }
            if (e == null) yield break;
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                foreach (var t in Texts(child)) yield return t;
        }

        /// <summary>
        /// A short name for an image: its file name, its URI, "image" when there is no source, or
        /// else the source's type name.
        /// </summary>
        private static string Source(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source == null ? "image" : source.GetType().Name;
    }
}
