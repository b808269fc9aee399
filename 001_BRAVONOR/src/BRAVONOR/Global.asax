<%@ Application Language="C#" %>
<script runat="server">
    // The idle sweep: every 5 s (below its 41 s threshold) AdminPage.FilterWeb_Vistor moves idle
    // visitors, their messages, ratings and footprints into the database.
    static System.Threading.Timer sweepTimer;

    void Application_Start(object sender, EventArgs e)
    {
        sweepTimer = new System.Threading.Timer(delegate { BRAVONOR.AdminPage.FilterWeb_Vistor(); }, null, 5000, 5000);
    }
</script>
