WScript.Echo Session.Property("CustomActionData")
