<%@ Page Language="C#" %>
<%-- The dialog frame of showDialogBox: ?url= (relative to the site's root) shown under ?title=. The
     page in it hands its result back as window.returnValue, which IE's modal dialog returns. --%>
<html>
<head><title><%= Server.HtmlEncode(Request["title"] ?? "") %></title></head>
<body style="margin:0">
<iframe src="<%= Server.HtmlEncode(Request["url"] ?? "about:blank") %>" style="border:0;width:100%;height:100%"></iframe>
</body>
</html>
