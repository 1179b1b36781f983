<%@ WebService Language="C#" Class="Torlador.Melbetro.Web.BizWebServiceV2" %>
