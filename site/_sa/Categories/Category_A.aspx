<%@ Page Language="C#" Inherits="NorlaVia._SA.Categories.Category_A" %>
