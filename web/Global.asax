<%@ Application Language="C#" %>
<script runat="server">
    // Ustawienia połączeń z Web.config dla DbLayer (ConnectionStr) i ConnectionLayer (ConnectionStrLocal/Public)
    void Application_Start(object sender, EventArgs e)
    {
        foreach (string Name in new string[] { "ConnectionStr", "ConnectionStrLocal", "ConnectionStrPublic" })
            Application[Name] = System.Configuration.ConfigurationManager.ConnectionStrings[Name].ConnectionString;
    }

    // DbLayer trzyma jedno połączenie na sesję: zamknięcie po obsłudze żądania
    void Application_PostRequestHandlerExecute(object sender, EventArgs e)
    {
        if (Context.Session != null) DbLayer.VelvoDex.DbConnection.CloseConnection();
    }
</script>
