<%@ Application Codebehind="Global.asax.cs" Inherits="D9.Global" Language="C#" %>
