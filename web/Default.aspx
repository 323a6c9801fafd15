<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="DataLayer.VelvoDex.IMP" %>
<%@ Import Namespace="AlgorithmsLayer.VelvoDex.IMP" %>
<script runat="server">
    // Przykład: pracownicy z Employees.GetEmployees w DataGrid, ryzyko pierwszego z nich z Calculations,
    // liczba stanowisk przez ConnectionLayer, pływający Panel i okno Windows.
    protected void Page_Load(object sender, EventArgs e)
    {
        EmployeesGrid.ItemCellCommand += delegate { };
        List<Employees> List = Employees.GetEmployees("", "", DateTime.MinValue, DateTime.MinValue, "", EmploeeStatus.All, -1, "");
        EmployeesGrid.DataSource = List;
        EmployeesGrid.DataBind();
        WorkPlacesCount.Text = new ConnectionLayer.VelvoDex.DbSQL().SQLRESULT("SELECT COUNT(*) N FROM WorkPlaces", "N");
        if (List.Count == 0) return;
        Employees Employee = new Employees(List[0].IdEmployees);
        ArrayList kHz = new ArrayList(new int[] { 1, 2, 3, 4, 6 });
        Calculations Calculations = new Calculations(new ArrayList(new float[] { 0.1f, 0.5f, 0.9f }), kHz, Employee.IdEmployees, DateTime.MinValue, DateTime.Now,
            DateTime.MinValue, Employee.Sex, Employee.Age(DateTime.Now), Employee.WorkTime, false, false, false);
        RiskName.Text = Employee.Name + " " + Employee.SecondName + ", LEx,8h " + Calculations.LEx8h.LEx8hValue.ToString("0.0");
        RiskList.DataSource = kHz.ToArray().Select(f => new { kHz = (int)f, Risk = Calculations.RiskCollection[(int)f].RiskValue });
        RiskList.DataBind();
    }

    protected void OpenWindow(object sender, EventArgs e)
    {
        WindowsList.AddWindow("~/Window.ascx");
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>VelvoDex</title></head>
<body>
<form id="Form" runat="server">
    <h1>Pracownicy</h1>
    <vx:DataGrid ID="EmployeesGrid" runat="server" AutoGenerateColumns="false" ViewPermissions="ALL;ALL;ALL" CurrentPermissions="">
        <Columns>
            <asp:TemplateColumn HeaderText="Imię"><ItemTemplate><%# Eval("Name") %></ItemTemplate></asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="Nazwisko"><ItemTemplate><%# Eval("SecondName") %></ItemTemplate></asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="Stanowisko"><ItemTemplate><%# Eval("LastWorkPlacesName") %></ItemTemplate></asp:TemplateColumn>
        </Columns>
    </vx:DataGrid>
    <p>Stanowiska pracy: <asp:Label ID="WorkPlacesCount" runat="server" /></p>
    <h2>Ryzyko: <asp:Label ID="RiskName" runat="server" /></h2>
    <vx:Repeater ID="RiskList" runat="server">
        <ItemTemplate><div><%# Eval("kHz") %> kHz: <%# Eval("Risk") %>%</div></ItemTemplate>
    </vx:Repeater>
    <vx:Panel ID="Info" runat="server" Style="border:1px solid #506070; width:300px; padding:8px">Ochrona słuchu: ISO 1999 i ISO 7029.</vx:Panel>
    <vx:Button ID="Open" runat="server" Text="Okno" OnClick="OpenWindow" />
    <vx:Windows ID="WindowsList" runat="server" />
</form>
</body>
</html>
