<%@ Application Codebehind="Global.asax.cs" Inherits="SoltaVel.MvcApplication" Language="C#" %>
