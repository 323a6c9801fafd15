using System.Web.UI;

[assembly: WebResource("Velvodex.Scripts.Panel.js", "text/javascript")]
[assembly: WebResource("Velvodex.Scripts.Windows.js", "text/javascript")]
[assembly: WebResource("Velvodex.Images.icon-cross.gif", "image/gif")]
