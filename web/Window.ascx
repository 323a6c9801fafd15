<%@ Control Language="C#" %>
<p>Okno wczytane przez Windows.AddWindow: <%= DataLayer.VelvoDex.IMP.Factors.GetFactors().Count %> czynniki w słowniku.</p>
