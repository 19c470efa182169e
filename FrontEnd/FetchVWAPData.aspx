<%@ Page Language="C#" Src="FetchVWAPData.aspx.cs" Inherits="FrontEnd_FetchVWAPData" %>
