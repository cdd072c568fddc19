<%@ Page Language="C#" Inherits="NorlaVia._SA.CreateStoreProcedure.Default" %>
