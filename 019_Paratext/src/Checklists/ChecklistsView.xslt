<?xml version="1.0" encoding="utf-8"?>
<!-- The checklist window's view: a checklist (CLData.ToXml) as an HTML table, a column per text -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" exclude-result-prefixes="xsi">
  <xsl:output method="html" indent="no"/>

  <xsl:template match="/Checklist">
    <xsl:if test="@addHeader = 'true'">
      <h2><xsl:value-of select="@title"/></h2>
    </xsl:if>
    <table class="checklist">
      <xsl:if test="@addHeader = 'true'">
        <tr class="header">
          <xsl:for-each select="ScrTextNames/Name">
            <th width="{/Checklist/@columnWidth}%"><xsl:value-of select="."/></th>
          </xsl:for-each>
        </tr>
      </xsl:if>
      <xsl:apply-templates select="Rows/Row"/>
    </table>
  </xsl:template>

  <xsl:template match="Row">
    <tr>
      <xsl:attribute name="class">
        <xsl:choose>
          <xsl:when test="@IsMatch = 'true'">match</xsl:when>
          <xsl:otherwise>mismatch</xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:apply-templates select="Cells/CLCell"/>
    </tr>
  </xsl:template>

  <xsl:template match="CLCell">
    <td width="{/Checklist/@columnWidth}%" class="cell" lang="{@language}">
      <xsl:if test="@scrTextName != ''">
        <a class="reference" href="goto:{@reference}"><xsl:value-of select="@reference"/></a>
        <xsl:text> </xsl:text>
      </xsl:if>
      <xsl:if test="Error">
        <span class="error" title="{Error/Tooltip}"><xsl:value-of select="Error/@errorText"/></span>
      </xsl:if>
      <xsl:if test="Message">
        <span class="message" title="{Message/Tooltip}"><xsl:value-of select="Message/@messageText"/></span>
      </xsl:if>
      <xsl:apply-templates select="Paragraphs/CLParagraph">
        <xsl:with-param name="lang" select="@language"/>
      </xsl:apply-templates>
    </td>
  </xsl:template>

  <xsl:template match="CLParagraph">
    <xsl:param name="lang"/>
    <div class="usfm usfm_{@marker}_{$lang}">
      <xsl:apply-templates select="Items/CLParagraphContents">
        <xsl:with-param name="lang" select="$lang"/>
      </xsl:apply-templates>
    </div>
  </xsl:template>

  <xsl:template match="CLParagraphContents">
    <xsl:param name="lang"/>
    <xsl:choose>
      <xsl:when test="@xsi:type = 'CLText' and @marker != ''">
        <span class="usfm_{@marker}_{$lang}"><xsl:value-of select="Text"/></span>
      </xsl:when>
      <xsl:when test="@xsi:type = 'CLText'"><xsl:value-of select="Text"/></xsl:when>
      <xsl:when test="@xsi:type = 'CLVerse'">
        <span class="verse"><xsl:value-of select="@number"/></span><xsl:text> </xsl:text>
      </xsl:when>
      <xsl:when test="@xsi:type = 'CLError'">
        <span class="error"><xsl:value-of select="@errorText"/></span>
      </xsl:when>
      <xsl:when test="@xsi:type = 'CLParagraphMarker'">
        <span class="marker">\<xsl:value-of select="@marker"/></span><xsl:text> </xsl:text>
      </xsl:when>
      <xsl:when test="@xsi:type = 'CLLink'">
        <a class="link" href="goto:{@reference}"><xsl:value-of select="LinkText"/></a>
      </xsl:when>
      <xsl:when test="@xsi:type = 'CLEditLink'">
        <xsl:text> </xsl:text><a class="editlink" href="edit:{@reference}"><xsl:value-of select="EditLinkText"/></a>
      </xsl:when>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
