<%@ Application Codebehind="Global.asax.cs" Inherits="QuariRo.WebApi.WebApiApplication" Language="C#" %>
