<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtCategories.Categories_B" %>
