<%@ WebService Language="C#" Class="Torlador.Melbetro.Web.BaseWebServiceV2" %>
