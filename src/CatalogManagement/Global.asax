<%@ Application Inherits="CatalogManagement.MvcApplication" Language="C#" %>
