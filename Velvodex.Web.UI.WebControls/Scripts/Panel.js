// Velvodex.Web.UI.WebControls.Panel: obiekt pływającego panelu, tworzony przez stronę jako <ID>_obj.
var Velvodex = Velvodex || {};
Velvodex.Web = Velvodex.Web || {};
Velvodex.Web.UI = Velvodex.Web.UI || {};
Velvodex.Web.UI.WebControls = Velvodex.Web.UI.WebControls || {};

Velvodex.Web.UI.WebControls.Panel = function (id, clientId, imageClientId) {
    this.Id = id;
    this.Element = document.getElementById(clientId);
    this.Image = document.getElementById(imageClientId);
};

// Przesuwa panel wzdłuż osi ('X' lub 'Y') o step pikseli co krok, aż zniknie z widoku, po czym go ukrywa.
Velvodex.Web.UI.WebControls.Panel.prototype.MoveDiv = function (axis, step) {
    var element = this.Element, self = this;
    if (!element) return;
    var rect = element.getBoundingClientRect();
    var width = window.innerWidth || document.documentElement.clientWidth;
    var height = window.innerHeight || document.documentElement.clientHeight;
    if (rect.bottom <= 0 || rect.right <= 0 || rect.top >= height || rect.left >= width) {
        element.style.display = 'none';
        return;
    }
    if (!element.style.position || element.style.position == 'static') element.style.position = 'relative';
    var side = axis == 'Y' ? 'top' : 'left';
    element.style[side] = ((parseInt(element.style[side], 10) || 0) + step) + 'px';
    setTimeout(function () { self.MoveDiv(axis, step); }, 5);
};
