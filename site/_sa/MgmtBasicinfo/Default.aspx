<%@ Page Language="C#" Inherits="PrilaRio._SA.MgmtBasicinfo.Default" %>
