// Velvodex.Web.UI.WebControls.Windows: pokazuje okna (PanelWindow="T") na środku strony, nad ich szybą.
function WindowStart() {
    var panels = document.getElementsByTagName('div'), layer = 10;
    var width = window.innerWidth || document.documentElement.clientWidth;
    var height = window.innerHeight || document.documentElement.clientHeight;
    for (var i = 0; i < panels.length; i++) {
        var panel = panels[i];
        if (panel.getAttribute('PanelWindow') != 'T') continue;
        var glass = document.getElementById(panel.id.replace(/_Panel$/, '_PanelGlass'));
        if (glass) glass.style.zIndex = layer++;
        panel.style.zIndex = layer++;
        panel.style.left = Math.max(0, (width - panel.offsetWidth) / 2 + window.pageXOffset) + 'px';
        panel.style.top = Math.max(0, (height - panel.offsetHeight) / 2 + window.pageYOffset) + 'px';
        panel.style.visibility = 'visible';
    }
}
