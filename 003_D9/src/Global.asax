<%@ Application Inherits="D9.Global" Language="C#" %>
