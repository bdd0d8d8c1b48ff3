<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>Error</title>
</head>
<body>
    <h1>The request could not be served</h1>
    <p><%: Server.GetLastError() != null ? Server.GetLastError().Message : "" %></p>
    <p><a href="/">Go to the front page</a></p>
</body>
</html>
