<%@ Application Inherits="WcfRestService5.Global" Language="C#" %>
