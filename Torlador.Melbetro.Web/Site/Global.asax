<%@ Application Language="C#" Inherits="Torlador.Melbetro.Web.Site.Global" %>
