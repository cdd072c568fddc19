<%@ Page Language="C#" Inherits="PrilaRio.JALMENIA.MgmtGatherer.XmlRegexUtilEdiotr" %>
