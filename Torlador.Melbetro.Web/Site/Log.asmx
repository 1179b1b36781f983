<%@ WebService Language="C#" Class="Torlador.Melbetro.Web.LogWebService" %>
