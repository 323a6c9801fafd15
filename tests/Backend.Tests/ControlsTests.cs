/*
 * Drives the Velvodex web controls through full ASP.NET page life cycles without a web server. Run
 * builds a TestPage around a Build action, serves it one SimpleWorkerRequest carrying the form
 * fields, and returns the HTML. PostBack lifts __VIEWSTATE and __EVENTVALIDATION out of that HTML
 * to turn the next request into a post-back. Every request of a test shares one session
 * collection, so state kept in the session, such as check-box selections, carries from run to run.
 * Tests that need compiled user controls go through PageHost inside an ASP.NET application domain
 * set up by WindowsHost.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Handlers;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DataLayer.VelvoDex.IMP;
using Velvodex.Web.UI.WebControls;
using Xunit;
using Button = Velvodex.Web.UI.WebControls.Button;
using CheckBox = Velvodex.Web.UI.WebControls.CheckBox;
using DataGrid = Velvodex.Web.UI.WebControls.DataGrid;
using DropDownList = Velvodex.Web.UI.WebControls.DropDownList;
using ImageButton = Velvodex.Web.UI.WebControls.ImageButton;
using ListBox = Velvodex.Web.UI.WebControls.ListBox;
using Panel = Velvodex.Web.UI.WebControls.Panel;
using TextBox = Velvodex.Web.UI.WebControls.TextBox;

namespace Backend.Tests
{
    public class ControlsTests : BackendTest
    {
        /// <summary>
        /// Build runs before base.OnInit, so its controls are in the tree before view state and
        /// posted data are loaded on a post-back.
        /// </summary>
        class TestPage : Page
        {
            public Action<TestPage, HtmlForm> Build;
            protected override void OnInit(EventArgs e)
            {
                var Form = new HtmlForm { ID = "Form" };
                Controls.Add(Form);
                Build(this, Form);
                base.OnInit(e);
            }
        }

        /// <summary>
        /// Each instantiation adds a new Literal with fixed text, so the asserted HTML tells item
        /// templates ("Name!") apart from edit templates.
        /// </summary>
        class Text : ITemplate
        {
            readonly string _Text;
            public Text(string Text) { _Text = Text; }
            public void InstantiateIn(Control Container) { Container.Controls.Add(new Literal { Text = _Text }); }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this session is shared by the requests of
        /// one test only.
        /// </summary>
        readonly SessionStateItemCollection Session = new SessionStateItemCollection();

        /// <summary>Runs the page's whole life cycle for one request (a post-back when Form holds __VIEWSTATE) and returns its HTML.</summary>
        string Run(Action<TestPage, HtmlForm> Build, NameValueCollection Form = null)
        {
            var Output = new StringWriter();
            // The posted fields travel in the query string of a GET request. ASP.NET reads them as
            // post-back data when they include __VIEWSTATE or __EVENTTARGET.
            var Query = new NameValueCollection(Form ?? new NameValueCollection());
            var Context = WithSession(new HttpContext(new SimpleWorkerRequest("Default.aspx", ToQuery(Query), Output)), Session);
            HttpContext.Current = Context;
            ((IHttpHandler)new TestPage { Build = Build }).ProcessRequest(Context);
            // The response is buffered, so it must be flushed before the StringWriter holds the
            // page.
            Context.Response.Flush();
            return Output.ToString();
        }

        static string ToQuery(NameValueCollection Values)
        {
            var Parts = new System.Collections.Generic.List<string>();
            // Only values are URL-encoded; the keys used here are plain field names.
            foreach (string Key in Values) Parts.Add(Key + "=" + HttpUtility.UrlEncode(Values[Key]));
            return string.Join("&", Parts);
        }

        /// <summary>The hidden fields of a rendered page with the event to post back.</summary>
        static NameValueCollection PostBack(string Html, string Target, string Argument)
        {
            var Form = new NameValueCollection { { "__EVENTTARGET", Target }, { "__EVENTARGUMENT", Argument } };
            // The pattern depends on ASP.NET rendering the hidden fields with their attributes in
            // the order name, id, value.
            foreach (Match m in Regex.Matches(Html, "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                Form[m.Groups[1].Value] = m.Groups[2].Value;
            return Form;
        }

        [Fact]
        public void ControlsRenderInAPage()
        {
            string Html = Run((Page, Form) =>
            {
                // Message makes the list ask for confirmation on change and go back to index 0 if
                // declined, as the first assertion shows.
                var Choice = new DropDownList { ID = "Choice", Message = "Zmienić?" };
                Choice.Items.Add("A");
                var Many = new ListBox { ID = "Many", SelectionMode = ListSelectionMode.Multiple };
                foreach (string v in new[] { "1", "2", "3" }) Many.Items.Add(v);
                // SelectedValues takes comma-separated values. The Load handler checks they are
                // still there at Load, and option 3 renders as selected.
                Many.SelectedValues = "1,3";
                Form.Controls.Add(Choice);
                Form.Controls.Add(Many);
                Form.Controls.Add(new TextBox { ID = "Name", Text = "Jan", IsVisible = "T" });
                Form.Controls.Add(new IFrame { ID = "Frame" });
                Form.Controls.Add(new Velvodex.Web.UI.WebControls.Repeater { ID = "List", ParentId = "Frame" });
                Form.Controls.Add(new Panel { ID = "Info", Style = "width:300px" });
                Form.Controls.Add(new ScriptManager { ID = "Scripts" });
                Form.Controls.Add(new Velvodex.Web.UI.WebControls.UpdatePanel { ID = "Part", Style = "color:red" });
                Page.Load += delegate { Assert.Equal("1,3", Many.SelectedValues); };
            });
            Assert.Contains("onChange=\"if (confirm(&#39;Zmienić?&#39;)==false) {this.selectedIndex=0; return false;}\"", Html);
            Assert.Contains("<option selected=\"selected\" value=\"3\">3</option>", Html);
            Assert.Contains("value=\"Jan\"", Html);
            Assert.Contains("<div id=\"Info\" style=\"width:300px\">", Html);
            Assert.Contains("<div id=\"Part\" style=\"color:red\">", Html);
            // A Panel renders a client object named after its ID plus _obj, and a handler calling
            // its MoveDiv.
            Assert.Contains("onclick=\"Info_obj.MoveDiv(&#39;Y&#39;, -2);\"", Html);
            Assert.Contains("var Info_obj=new Velvodex.Web.UI.WebControls.Panel('Info', 'Info', 'Info_Image');", Html);

            // Each WebResource.axd link is HTML-decoded, because the &-separated query is encoded
            // in the attribute, and is then served through AssemblyResourceLoader. The result must
            // contain the embedded Panel script and a GIF image, which starts with GIF89a.
            var Served = new StringWriter();
            foreach (Match Resource in Regex.Matches(Html, "WebResource.axd\\?([^\"]+)\""))
            {
                var Context = new HttpContext(new SimpleWorkerRequest("WebResource.axd", HttpUtility.HtmlDecode(Resource.Groups[1].Value), Served));
                ((IHttpHandler)new AssemblyResourceLoader()).ProcessRequest(Context);
                Context.Response.Flush();
            }
            Assert.Contains("Velvodex.Web.UI.WebControls.Panel = function", Served.ToString());
            Assert.Contains("GIF89a", Served.ToString());
        }

        [Fact]
        public void ButtonsShowOnlyForTheirAccessCodes()
        {
            // From the cases below: a button shows when AccessCode lists one of its Permissions,
            // whatever the case and spacing after commas. ADMIN sees every button. Permissions
            // "ALL" or empty show to everyone.
            Func<string, string, string> Button = (Permissions, AccessCode) => Run((Page, Form) =>
                Form.Controls.Add(new Button { ID = "Save", Text = "Zapisz", Permissions = Permissions, AccessCode = AccessCode, Message = "Na pewno?" }));
            Assert.DoesNotContain("id=\"Save\"", Button("DOCTOR", "NURSE"));
            Assert.Contains("if (confirm(&#39;Na pewno?&#39;)) return true;", Button("DOCTOR", "nurse, doctor"));
            Assert.Contains("id=\"Save\"", Button("DOCTOR", "ADMIN"));
            Assert.Contains("id=\"Save\"", Button("ALL", "NURSE"));
            Assert.Contains("id=\"Save\"", Button("", "NURSE"));

            Func<string, string, string> Image = (Permissions, AccessCode) => Run((Page, Form) =>
                Form.Controls.Add(new ImageButton { ID = "Remove", Permissions = Permissions, AccessCode = AccessCode, Message = "Usunąć?", OnClientClick = "mark()" }));
            // The match is on whole items, so "DOC" does not pass for DOCTOR. The confirm script
            // wraps OnClientClick inside its success branch.
            Assert.DoesNotContain("id=\"Remove\"", Image("DOCTOR,NURSE", "ADMIN"));
            Assert.Contains("if (confirm(&#39;Usunąć?&#39;)) {mark(); return true; }", Image("DOCTOR,NURSE", "NURSE"));
            Assert.Contains("id=\"Remove\"", Image("doctor,nurse", "NURSE"));
            Assert.DoesNotContain("id=\"Remove\"", Image("DOCTOR,NURSE", "DOC"));

            // Without Permissions the button still renders its confirm script after a plain
            // post-back.
            Action<TestPage, HtmlForm> Confirmed = (Page, Form) => Form.Controls.Add(new ImageButton { ID = "Remove", Message = "Usunąć?", OnClientClick = "mark()" });
            Assert.Contains("{mark(); return true; }", Run(Confirmed, PostBack(Run(Confirmed), "", "")));
        }

        [Fact]
        public void CheckBoxSelectionIsKeptInTheSession()
        {
            Action<TestPage, HtmlForm> Rows = (Page, Form) =>
            {
                foreach (string Id in new[] { "5", "7" }) Form.Controls.Add(new CheckBox { ID = "Select", Identity = Id });
            };
            // One box is checked after being added to the form and the other in its initializer;
            // both end up in the session selection.
            Run((Page, Form) =>
            {
                var Five = new CheckBox { ID = "Select", Identity = "5" };
                Form.Controls.Add(Five);
                Five.Checked = true;
                Form.Controls.Add(new CheckBox { ID = "Select", Identity = "9", Checked = true });
            });
            // The selection string also holds "0", and it is sorted here because its order is not
            // fixed.
            Assert.Equal(new[] { "0", "5", "9" }, CheckBox.GetSelectedStr("Select", HttpContext.Current).Split(',').OrderBy(v => v).ToArray());
            // A later request re-checks box 5 from the session but not box 7, and ClearSelected
            // leaves only "0".
            Assert.Contains("checked=\"checked\"", Run((Page, Form) => Form.Controls.Add(new CheckBox { ID = "Select", Identity = "5" })));
            Assert.DoesNotContain("checked=\"checked\"", Run((Page, Form) => Form.Controls.Add(new CheckBox { ID = "Select", Identity = "7" })));
            CheckBox.ClearSelected("Select", HttpContext.Current);
            Assert.Equal("0", CheckBox.GetSelectedStr("Select", HttpContext.Current));
        }

        [Fact]
        public void DataGridHidesColumnsWithoutViewPermissionAndRaisesItemCellCommand()
        {
            string Clicked = null, Current = "NURSE";
            Action<TestPage, HtmlForm> Grid = (Page, Form) =>
            {
                // ViewPermissions gives one entry per column, separated by semicolons, each a
                // comma list. For NURSE, column 0 (NURSE,DOCTOR) shows, column 1 (DOCTOR,) hides
                // and column 2 shows.
                var DataGrid = new DataGrid { ID = "Grid", AutoGenerateColumns = false, ViewPermissions = "NURSE,DOCTOR;DOCTOR,;NURSE", EditPermissions = "NURSE;NURSE", CurrentPermissions = Current };
                foreach (string Name in new[] { "Imie", "Pesel", "Uwagi" })
                    DataGrid.Columns.Add(new TemplateColumn { HeaderText = Name, ItemTemplate = new Text(Name + "!"), EditItemTemplate = new Text("edit") });
                DataGrid.ItemCellCommand += (sender, e) => Clicked = e.CommandArgument + "/" + ((Velvodex.Web.UI.WebControls.DataGridItem)e.Item).ItemCellIndex;
                Form.Controls.Add(DataGrid);
                // The grid binds only on the first request. On the post-back it rebuilds from view
                // state, and the cell command is raised from that.
                Page.Load += delegate { if (!Page.IsPostBack) { DataGrid.DataSource = new[] { 1, 2 }; DataGrid.DataBind(); } };
            };
            string Html = Run(Grid);
            Assert.Contains("Imie!", Html);
            Assert.DoesNotContain("Pesel!", Html);
            // Each cell posts back to the grid with a cell: argument. The trailing 0 of "cell:1:0"
            // comes back as the ItemCellIndex of the raised event.
            Assert.Contains("__doPostBack(&#39;Grid&#39;,&#39;cell:1:0&#39;)", Html);

            Run(Grid, PostBack(Html, "Grid", "cell:1:0"));
            Assert.Equal("cell:1:0/0", Clicked);

            // Neither a trailing comma in the current permissions nor the prefix "DOC" opens the
            // DOCTOR-only column.
            Current = "NURSE,";
            Assert.DoesNotContain("Pesel!", Run(Grid));
            Current = "DOC";
            Assert.DoesNotContain("Pesel!", Run(Grid));
            // A grid built from an anonymous type, with a BoundColumn and an ItemCellCommand
            // handler, still renders the bound value.
            Assert.Contains(">Stół<", Run((Page, Form) =>
            {
                var Bound = new DataGrid { ID = "Bound", AutoGenerateColumns = true };
                Bound.Columns.Add(new BoundColumn { DataField = "Name" });
                Bound.ItemCellCommand += delegate { };
                Form.Controls.Add(Bound);
                Bound.DataSource = new[] { new { Name = "Stół", Amount = 2 } };
                Bound.DataBind();
            }));
        }

        [Fact]
        public void DataGridEditsOnlyTheClickedCellWhereEditIsAllowed()
        {
            Action<TestPage, HtmlForm> Grid = (Page, Form) =>
            {
                // For NURSE, EditPermissions allow editing in columns 0 and 2 but not column 1.
                var DataGrid = new DataGrid { ID = "Grid", AutoGenerateColumns = false, ViewPermissions = "NURSE;NURSE;NURSE", EditPermissions = "NURSE;DOCTOR;NURSE", CurrentPermissions = "NURSE" };
                foreach (string Name in new[] { "Imie", "Pesel", "Uwagi", "Data" })
                    DataGrid.Columns.Add(new TemplateColumn { HeaderText = Name, ItemTemplate = new Text(Name + "!"), EditItemTemplate = new Text(Name + "?") });
                // The handler turns the clicked row and cell into the edit position and binds
                // again. Only that cell switches to its edit template, so Uwagi keeps its item
                // template even though editing is allowed there.
                DataGrid.ItemCellCommand += (sender, e) =>
                {
                    DataGrid.EditItemIndex = e.Item.ItemIndex;
                    DataGrid.EditItemCellIndex = ((Velvodex.Web.UI.WebControls.DataGridItem)e.Item).ItemCellIndex;
                    DataGrid.DataSource = new[] { 1, 2 };
                    DataGrid.DataBind();
                };
                Form.Controls.Add(DataGrid);
                Page.Load += delegate { if (!Page.IsPostBack) { DataGrid.DataSource = new[] { 1, 2 }; DataGrid.DataBind(); } };
            };
            string Html = Run(Grid, PostBack(Run(Grid), "Grid", "cell:1:0"));
            Assert.Contains("Imie?", Html);
            Assert.DoesNotContain("Pesel?", Html);
            Assert.DoesNotContain("Uwagi?", Html);
        }

        [Fact]
        public void FormIsFilledFromARowAndPostedValuesAreSaved()
        {
            // Save returns the Id that the later Protections(Id) calls load the record by.
            int IdProtections = new Protections(0) { Name = "Nauszniki", Type = "Douszne", SNR = 27.5f, H = 31 }.Save();
            Action<TestPage, HtmlForm> Edit = (Page, Form) =>
            {
                Form.Controls.Add(new TextBox { ID = "Name" });
                var Type = new System.Web.UI.WebControls.DropDownList { ID = "Type" };
                Type.Items.Add("Nauszne");
                Type.Items.Add("Douszne");
                Form.Controls.Add(Type);
                Form.Controls.Add(new System.Web.UI.WebControls.TextBox { ID = "SNR" });
                Form.Controls.Add(new System.Web.UI.WebControls.TextBox { ID = "H" });
                Page.Load += delegate
                {
                    var Protection = new Protections(IdProtections);
                    // The first request fills the controls from the record, matched by ID to the
                    // property names the assertions show. A post-back reads the posted values back
                    // into the record and saves it.
                    if (!Page.IsPostBack) Protection.FillForm(Form);
                    else { Protection.FillObject(Form); Protection.Save(); }
                };
            };
            string Html = Run(Edit);
            Assert.Contains("value=\"Nauszniki\"", Html);
            Assert.Contains("<option selected=\"selected\" value=\"Douszne\">", Html);
            // pl-PL renders 27.5 as "27,5".
            Assert.Contains("value=\"27,5\"", Html);
            Assert.Contains("value=\"31\"", Html);

            var Values = PostBack(Html, "", "");
            Values["Name"] = "Wkładki";
            Values["Type"] = "Nauszne";
            // "abc" cannot be read as a number, so SNR keeps 27.5, while "29,5" is parsed under
            // pl-PL as 29.5.
            Values["SNR"] = "abc";
            Values["H"] = "29,5";
            Run(Edit, Values);
            var Saved = new Protections(IdProtections);
            Assert.Equal(("Wkładki", "Nauszne", 27.5f, 29.5f), (Saved.Name, Saved.Type, Saved.SNR, Saved.H));

            // A RadioButtonList with nothing chosen leaves the preset Sex unchanged.
            var Unchosen = new Page();
            Unchosen.Controls.Add(new RadioButtonList { ID = "Sex" });
            var Employee = new Employees { Sex = Sex.Woman };
            Employee.FillObject(Unchosen);
            Assert.Equal(Sex.Woman, Employee.Sex);
        }

        /// <summary>A page with a Windows control that opens a window on its first request and on a post-back whose query holds "open".</summary>
        public class WindowsPage : Page
        {
            protected override void OnInit(EventArgs e)
            {
                var Form = new HtmlForm { ID = "Form" };
                Controls.Add(Form);
                var Windows = new Windows { ID = "Windows" };
                Form.Controls.Add(Windows);
                // The window is added at LoadComplete, after post-back events have run, on the
                // first request or whenever the query holds "open".
                LoadComplete += delegate { if (!IsPostBack || Request["open"] != null) Windows.AddWindow("~/TestWindow.ascx"); };
                base.OnInit(e);
            }
        }

        /// <summary>Runs WindowsPage in an ASP.NET application domain, where user controls are compiled.</summary>
        public class PageHost : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the hosted application domain. MarshalByRefObject lets the test domain
            /// call it there and get back the HTML.
            /// </summary>
            public string Run(string Query)
            {
                var Output = new StringWriter();
                var Context = new HttpContext(new SimpleWorkerRequest("Default.aspx", Query, Output));
                HttpContext.Current = Context;
                ((IHttpHandler)new WindowsPage()).ProcessRequest(Context);
                Context.Response.Flush();
                return Output.ToString();
            }
        }

        /// <summary>An ASP.NET application in a temporary folder that serves WindowsPage with TestWindow.ascx.</summary>
        static PageHost WindowsHost()
        {
            // CreateApplicationHost loads PageHost from the application's bin folder, so every
            // test DLL is copied there, overwriting copies left by earlier runs.
            string Root = Path.Combine(Path.GetTempPath(), "VelvoDexWindows");
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            foreach (string Dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(Dll, Path.Combine(Root, "bin", Path.GetFileName(Dll)), true);
            File.WriteAllText(Path.Combine(Root, "TestWindow.ascx"), "<%@ Control Language=\"C#\" %><p>Okno testowe</p>");
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", Root);
        }

        [Fact]
        public void WindowsLoadAUserControlAndCloseItOnPostBack()
        {
            var Host = WindowsHost();
            string Html = Host.Run("");
            Assert.Contains("Okno testowe", Html);
            Assert.Contains("<script>WindowStart();</script>", Html);
            // The window's panel is first rendered hidden, and its ID is what a close post-back to
            // the Windows control carries.
            var Window = Regex.Match(Html, "id=\"(Window_[0-9]+)_Panel\" PanelWindow=\"T\" style=\"[^\"]*visibility:hidden;");
            Assert.True(Window.Success, Html);
            Assert.Contains("__doPostBack(&#39;Windows&#39;,&#39;" + Window.Groups[1].Value + "&#39;)", Html);

            // A plain post-back keeps the window open. A post-back to Windows with the window's ID
            // removes it.
            Assert.Contains("Okno testowe", Host.Run(ToQuery(PostBack(Html, "", ""))));
            Assert.DoesNotContain("Okno testowe", Host.Run(ToQuery(PostBack(Html, "Windows", Window.Groups[1].Value))));
        }

        [Fact]
        public void WindowsCloseTheWindowClickedAndKeepTheOthers()
        {
            var Host = WindowsHost();
            // The second request is a post-back with open=1, so a second window is added next to
            // the kept first one.
            string Html = Host.Run(ToQuery(PostBack(Host.Run(""), "", "")) + "&open=1");
            var Opened = Regex.Matches(Html, "id=\"(Window_[0-9]+)_Panel\"");
            string First = Opened[0].Groups[1].Value, Second = Opened[1].Groups[1].Value;

            // Closing the first window leaves it closed on a later plain post-back, while the
            // second window stays.
            Html = Host.Run(ToQuery(PostBack(Html, "Windows", First)));
            Assert.DoesNotContain(First + "_Panel", Html);
            Html = Host.Run(ToQuery(PostBack(Html, "", "")));
            Assert.DoesNotContain(First + "_Panel", Html);
            Assert.Contains(Second + "_Panel", Html);
        }
    }
}
