/*
 * Translates user-interface identifiers into captions and tooltips in German, English, French or
 * Spanish, and maps a shown caption back to an identifier. Four arrays of rows hold the strings;
 * each row pairs an identifier with a caption and a tooltip. The three lookup methods pick one
 * array from a language code, using German for any code other than English, French or Spanish, and
 * then scan every row of it. When several rows match, the last one in the array decides the
 * result. Nothing is changed after construction, so the methods can be called in any order;
 * System.Linq is imported only for the Count() used as the loop bound.
 */
using System.Linq;

namespace Pt2Dcheck
{

    /// <summary>
    /// Holds the four language tables as instance fields with initializers, so each instance builds
    /// its own arrays of rows when it is constructed. The lookup methods only read those fields and
    /// keep no other state. The language is passed on every call rather than stored in the object,
    /// so one instance can answer queries for different languages side by side. An unknown key is
    /// never an error: the caption and tooltip lookups return an empty string, and the reverse
    /// lookup returns its input unchanged.
    /// </summary>
    public class I18N
    {
    /// <summary>
    /// One row of a language table. GetI18Text and GetI18ToolTip search on controlName, and
    /// GetI18NameID searches on text, so a caption doubles as a reverse key. An empty text or
    /// toolTip is how a row says it has no caption or no tooltip. Callers get that back as an empty
    /// string, exactly as they would for a key that is not in the table at all.
    /// </summary>
    public class i18TextTable
        {
        /// <summary>
        /// Public fields that the lookup methods read on every call. controlName holds either a
        /// Windows Forms control name or an internal message key such as "que_PP_delete". The
        /// tables use the empty string, never null, for a missing caption or tooltip.
        /// </summary>
        public string controlName,text,toolTip;
        /// <summary>
        /// Stores the three arguments as given, without checks or trimming. Every row in the tables
        /// passes string literals, so no field starts out null. This matters because the lookups
        /// call CompareTo on the caller's string and pass the field as the argument.
        /// </summary>
        public i18TextTable(string _control, string _text, string _toolTip)
            {
            controlName = _control;
            text = _text;
            toolTip = _toolTip;
            }
        }
        
    /// <summary>
    /// German table, and the table used for any language code other than English, French or
    /// Spanish. The rows cover menu items, the "neue…MenuItem" choices, toolbar buttons and tabs,
    /// tree-node labels, and dialog, status and message texts keyed by names such as
    /// "status_saved". Toolbar rows have an empty caption and only a tooltip, so
    /// ("toolStripButton11") gives "" from GetI18Text and "Zoom+" from GetI18ToolTip. Several
    /// captions repeat under different keys, for example "Umbenennen" under three keys, which
    /// matters only for GetI18NameID. The last row is all empty strings.
    /// </summary>
    public i18TextTable[] deText = 
        { 
        new i18TextTable("dateiToolStripMenuItem","Datei",                                                      "Prüfplan, Unterprogramme oder Bilder laden oder speichern"),
        new i18TextTable("bearbeitenToolStripMenuItem","Bearbeiten",                                            "Prüfplan ändern"),
        new i18TextTable("prüfplanToolStripMenuItem","Prüfplan",                                                "Prüfplan löschen, Makros"),
        new i18TextTable("werkzeugeToolStripMenuItem","Werkzeuge",                                              "Zusatzprograme starten"),
        new i18TextTable("spracheToolStripMenuItem","Sprache",                                                  "Sprache ändern"),
        new i18TextTable("öffnenToolStripMenuItem","Öffnen",                                                    "Prüfplan laden"),
        new i18TextTable("sichernToolStripMenuItem","Sichern",                                                  "Prüfplan sichern"),
        new i18TextTable("sichernAlsToolStripMenuItem","Sichern als ...",                                       "Prüfplan unter anderem Namen speichern"),
        new i18TextTable("importUnterprogrammToolStripMenuItem","Import Unterprogramm",                         "Unterprogramm laden"),
        new i18TextTable("exportUnterprogrammToolStripMenuItem","Export Unterprogramm",                         "Unterprogramm sichern"),
        new i18TextTable("importBildToolStripMenuItem","Import Bild",                                           "Bild aus Datei laden"),
        new i18TextTable("exportBildToolStripMenuItem","Export Bild",                                           "Bild in Datei speichern"),
        new i18TextTable("neuToolStripMenuItem","Neu",                                                          "neuen Prüfschritt anlegen"),
        new i18TextTable("umbenennenToolStripMenuItem","Umbenennen",                                            "Prüfschritt umbenennen"),
        new i18TextTable("kopierenToolStripMenuItem","Kopieren",                                                "Prüfschritt in Zwischenablage kopieren"),
        new i18TextTable("einfügenToolStripMenuItem","Einfügen",                                                "Prüfschritt aus Zwischenablage einfügen"),
        new i18TextTable("ausschneidenToolStripMenuItem","Ausschneiden",                                        "Prüfschritt in Zwischenablage verschieben"),
        new i18TextTable("löschenToolStripMenuItem","Löschen",                                                  "Prüfschritt löschen"),
        new i18TextTable("anlernenToolStripMenuItem","Anlernen",                                                "Prüfschritt anlernen"),
        new i18TextTable("alleAnlernenToolStripMenuItem","alle Anlernen",                                       "alle Prüfschritte anlernen"),
        new i18TextTable("textErsetzenToolStripMenuItem","Text ersetzen",                                       "Text im selektierten Zweig ersetzen"),
        new i18TextTable("renameToolStripMenuItem","Umbenennen",                                                "Prüfschritt umbenennen"),
        new i18TextTable("copyToolStripMenuItem","Kopieren",                                                    "Prüfschritt in Zwischenablage kopieren"),
        new i18TextTable("pasteToolStripMenuItem","Einfügen",                                                   "Prüfschritt aus Zwischenablage einfügen"),
        new i18TextTable("cutToolStripMenuItem","Ausschneiden",                                                 "Prüfschritt in Zwischenablage verschieben"),
        new i18TextTable("deleteToolStripMenuItem","Löschen",                                                   "Prüfschritt löschen"),
        new i18TextTable("teachToolStripMenuItem","Anlernen",                                                   "Prüfschritt anlernen"),
        new i18TextTable("neuToolStripMenuItem1","Neu",                                                         "leeren Prüfplan erstellen"),
        new i18TextTable("makroAufzeichnungStartenToolStripMenuItem","Makro Aufzeichnung starten",              "ab jetz alle Änderungen am Prüfplan mitschneiden"),
        new i18TextTable("makroAufzeichnungBeendenToolStripMenuItem","Makro Aufzeichnung beenden",              "Mitschnitt wird beendet und gespeichert"),
        new i18TextTable("makroAusführenToolStripMenuItem","Makro Ausführen",                                   "Makro auf aktuellen Prüfplan anwenden"),
        new i18TextTable("makroAufVerzeichnisAnwendenToolStripMenuItem","Makro in Verzeichnis ausführen",       "alle Prüfpläne im Verzeichniss mit Makro bearbeiten"),
        new i18TextTable("deutschToolStripMenuItem","deutsch",""),
        new i18TextTable("englischToolStripMenuItem","englisch",""),
        new i18TextTable("französischToolStripMenuItem","französisch",""),
        new i18TextTable("spanischToolStripMenuItem","spanisch",""),


        new i18TextTable("neueKameraMenuItem","Kamera",""),
        new i18TextTable("neueVerküpfungMenuItem","Verküpfung",""),
        new i18TextTable("neueAuswertungMenuItem","Auswertung",""),
        new i18TextTable("neueKnotenMenuItem","Knoten",""),
        new i18TextTable("neueAnzeigeMenuItem","Anzeige",""),
        new i18TextTable("neueVariableMenuItem","Variable",""),
        new i18TextTable("neueCommentMenuItem","Kommentar",""),

        new i18TextTable("toolStripButton1","","Prüfplan laden"),
        new i18TextTable("toolStripButton2","","Prüfplan speichern"),
        new i18TextTable("toolStripButton3","","Lifebild ein/aus"),
        new i18TextTable("toolStripButton4","","Bild in Puffer speichern"),
        new i18TextTable("toolStripButton5","","Bild aus Puffer holen"),
        new i18TextTable("toolStripButton6","","Messen/Einrichten"),
        new i18TextTable("toolStripButton7","","Ergebnisfenster ein-/ausblenden"),
        new i18TextTable("toolStripButton8","","Menü ein-/ausblenden"),
        new i18TextTable("toolStripButton9","","Logdatei ein-/ausschlaten"),
        new i18TextTable("toolStripButton10","","Anzeigeart für Cursor ändern"),
        new i18TextTable("toolStripButton11","","Zoom+"),
        new i18TextTable("toolStripButton12","","Zoom-"),
        new i18TextTable("toolStripButton13","","Debug Start"),
        new i18TextTable("toolStripButton14","","Debug Einzelschritt"),
        new i18TextTable("toolStripButton15","","Debug bis Haltepunkt"),
        new i18TextTable("toolStripButton16","","Debug Stop"),
        new i18TextTable("toolStripButton17","","Breakpoint setzen/löschen"),
        new i18TextTable("toolStripTextBox1","","Parameter inc/decrementieren"),
        new i18TextTable("tab1","","Szene darstellen"),
        new i18TextTable("tab2","","Editorfenster"),

        new i18TextTable("Knoten0","Prüfplan",""),
        new i18TextTable("PtGlobal","Global",""),
        new i18TextTable("PtTopInstructions","Prüfschritte",""),
        new i18TextTable("PtSubroutines","Unterprogramme",""),
        new i18TextTable("PtVariable","Variablen",""),
        new i18TextTable("PtLocaleVariable","lokale Variablen",""),
        new i18TextTable("dialogTitleNew","Neu ...",""),
        new i18TextTable("dialogTitlePaste","Einfügen",""),
        new i18TextTable("dialogTitleRename","Umbenennen",""),
        new i18TextTable("dialogTitleStringReplace","Text ersetzen",""),
        new i18TextTable("que_PP_delete","Soll der Prüfplan wirklich gelöscht werden ?",""),
        new i18TextTable("que_PP_macro_mask",  "Dateiname oder -maske",""),
        new i18TextTable("status_saved","gesichert : ",""),
        new i18TextTable("endDebug","Testende erreicht",""),
        new i18TextTable("titleReScan","Änderungen übernehmen",""),
        new i18TextTable("textReScan","Achtung !!! Änderungen übernehmen oder verwerfen. Angelernte Informationen gehen bei umbenannten oder kopierten Filtern verloren",""),
        new i18TextTable("titleShutDown","Abschalten",""),
        new i18TextTable("textShutDown","Soll der Rechner nach dem Programmende abgeschaltet werden ?",""),
        new i18TextTable("vce_label1","Prüfplanelement :",""),
        new i18TextTable("vce_label2","Parametername :",""),
        new i18TextTable("vce_label3","Minimum :",""),
        new i18TextTable("vce_label4","Maximum :",""),
        new i18TextTable("vce_label5","Schrittweite :",""),
        new i18TextTable("vce_label6","aktueller Wert :",""),
        new i18TextTable("vce_groupBox1","Ereignis",""),
        new i18TextTable("vce_radioButton1","keines",""),
        new i18TextTable("vce_radioButton2","Element neu berechnen",""),
        new i18TextTable("vce_radioButton3","Einzelmessung",""),
        new i18TextTable("vce_button1","Ok",""),
        new i18TextTable("vce_button2","Cancel",""),

        new i18TextTable("",                 "", "")
        };
        
    /// <summary>
    /// English table, searched when the code is LCODE_EN. Lookups go by key, not by position, so a
    /// row's place in the array affects only which row wins among duplicates. For example, "rename"
    /// is the caption of both "umbenennenToolStripMenuItem" and "renameToolStripMenuItem".
    /// GetI18NameID("rename", LCODE_EN) therefore returns "renameToolStripMenuItem", the later of
    /// the two rows. GetI18Text gives "rename" for either key. Like the other tables, it ends with
    /// an all-empty row, which an empty key or empty caption will match.
    /// </summary>
    public i18TextTable[] enText = 
        {
        new i18TextTable("dateiToolStripMenuItem","File",                       "load or save check intructions, pictures or subroutines"),
        new i18TextTable("bearbeitenToolStripMenuItem","Edit",                  "edit instructions"),
        new i18TextTable("prüfplanToolStripMenuItem","Macro",                   "delete intructions, create makros"),
        new i18TextTable("werkzeugeToolStripMenuItem","Tools",                  "start extern programs"),
        new i18TextTable("spracheToolStripMenuItem","Language",                 "change language"),
        new i18TextTable("öffnenToolStripMenuItem","open",                      "load intructions"),
        new i18TextTable("sichernToolStripMenuItem","save",                     "save intructions"),
        new i18TextTable("sichernAlsToolStripMenuItem","save as ...",           "save to an other filename"),
        new i18TextTable("importUnterprogrammToolStripMenuItem","import subroutine",   "load subroutine"),
        new i18TextTable("exportUnterprogrammToolStripMenuItem","export subroutine",   "save subroutine"),
        new i18TextTable("importBildToolStripMenuItem","import picture",        "load picture"),
        new i18TextTable("exportBildToolStripMenuItem","export picture",        "save picture"),
        new i18TextTable("neuToolStripMenuItem","new",                          "add a new intruction"),
        new i18TextTable("umbenennenToolStripMenuItem","rename",                "rename item"),
        new i18TextTable("kopierenToolStripMenuItem","copy",                    "copy item to clipboard"),
        new i18TextTable("einfügenToolStripMenuItem","paste",                   "paste item"),
        new i18TextTable("ausschneidenToolStripMenuItem","cut",                 "remove item to clipboard"),
        new i18TextTable("löschenToolStripMenuItem","delete",                   "delete item"),
        new i18TextTable("anlernenToolStripMenuItem","teach",                   "teach item"),
        new i18TextTable("alleAnlernenToolStripMenuItem","teach all",           "teach all items"),
        new i18TextTable("textErsetzenToolStripMenuItem","replace strings",     "replace strings in current item an subnodes"),
        new i18TextTable("renameToolStripMenuItem","rename",                    "rename item"),
        new i18TextTable("copyToolStripMenuItem","copy",                        "copy item to clipboard"),
        new i18TextTable("pasteToolStripMenuItem","paste",                      "paste item"),
        new i18TextTable("cutToolStripMenuItem","cut",                          "remove item to clipboard"),
        new i18TextTable("deleteToolStripMenuItem","delete",                    "delete item"),
        new i18TextTable("teachToolStripMenuItem","teach",                      "teach item"),
        new i18TextTable("neuToolStripMenuItem1","new",                         "remove all intructions"),
        new i18TextTable("makroAufzeichnungStartenToolStripMenuItem","start recording",     "start to record a macro"),
        new i18TextTable("makroAufzeichnungBeendenToolStripMenuItem","stop recording",      "stop to record"),
        new i18TextTable("makroAusführenToolStripMenuItem","macro execute",                 "execute a macro on the current instrction set"),
        new i18TextTable("makroAufVerzeichnisAnwendenToolStripMenuItem","macro execute on files","execute a macro to selected files in a folder"),
        new i18TextTable("deutschToolStripMenuItem","german",""),
        new i18TextTable("englischToolStripMenuItem","english",""),
        new i18TextTable("französischToolStripMenuItem","french",""),
        new i18TextTable("spanischToolStripMenuItem","spain",""),

        new i18TextTable("neueKameraMenuItem","camera",""),
        new i18TextTable("neueVerküpfungMenuItem","expression",""),
        new i18TextTable("neueAuswertungMenuItem","result",""),
        new i18TextTable("neueKnotenMenuItem","node",""),
        new i18TextTable("neueAnzeigeMenuItem","display",""),
        new i18TextTable("neueVariableMenuItem","variable",""),
        new i18TextTable("neueCommentMenuItem","comment",""),

        new i18TextTable("toolStripButton1","","load a file with intructions"),
        new i18TextTable("toolStripButton2","","save instruction to a file"),
        new i18TextTable("toolStripButton3","","life picture on/off"),
        new i18TextTable("toolStripButton4","","store picture in buffer"),
        new i18TextTable("toolStripButton5","","get picture from buffer"),
        new i18TextTable("toolStripButton6","","measure/setup"),
        new i18TextTable("toolStripButton7","","window with results open/close"),
        new i18TextTable("toolStripButton8","","menu on/off"),
        new i18TextTable("toolStripButton9","","file with log on/off"),
        new i18TextTable("toolStripButton10","","change mode of cursor"),
        new i18TextTable("toolStripButton11","","zoom+"),
        new i18TextTable("toolStripButton12","","zoom-"),
        new i18TextTable("toolStripButton13","","debug start"),
        new i18TextTable("toolStripButton14","","debug single step"),
        new i18TextTable("toolStripButton15","","debug to breakpoint or end"),
        new i18TextTable("toolStripButton16","","debug stop"),
        new i18TextTable("toolStripButton17","","breakpoint set/detete"),
        new i18TextTable("toolStripTextBox1","","variable inc/decrement"),
        new i18TextTable("tab1","","display szene"),
        new i18TextTable("tab2","","editor"),

        new i18TextTable("Knoten0","instructionset",""),
        new i18TextTable("PtGlobal","global",""),
        new i18TextTable("PtTopInstructions","intructions",""),
        new i18TextTable("PtSubroutines","subroutines",""),
        new i18TextTable("PtVariable","variables",""),
        new i18TextTable("PtLocaleVariable","locale variables",""),
        new i18TextTable("dialogTitleNew","new ...",""),
        new i18TextTable("dialogTitlePaste","paste as ...",""),
        new i18TextTable("dialogTitleRename","rename to ...",""),
        new i18TextTable("dialogTitleStringReplace","replace string",""),
        new i18TextTable("que_PP_delete","Do you want realy detete all intructions ?",""),
        new i18TextTable("que_PP_macro_mask",  "file name or -mask",""),
        new i18TextTable("status_saved","saved : ",""),
        new i18TextTable("endDebug","end of test",""),
        new i18TextTable("titleReScan","apply changes",""),
        new i18TextTable("textReScan","attention !!! apply changes or roll back. Teached information of renamed or copied intructions are lost.",""),
        new i18TextTable("titleShutDown","Switch off",""),
        new i18TextTable("textShutDown","Should the PC shut down?",""),
        new i18TextTable("vce_label1","instruction item :",""),
        new i18TextTable("vce_label2","name of parameter :",""),
        new i18TextTable("vce_label3","minimum :",""),
        new i18TextTable("vce_label4","maximum :",""),
        new i18TextTable("vce_label5","step :",""),
        new i18TextTable("vce_label6","current value :",""),
        new i18TextTable("vce_groupBox1","event",""),
        new i18TextTable("vce_radioButton1","none",""),
        new i18TextTable("vce_radioButton2","recalc item",""),
        new i18TextTable("vce_radioButton3","single measurement",""),
        new i18TextTable("vce_button1","Ok",""),
        new i18TextTable("vce_button2","Cancel",""),

        new i18TextTable("",                 "", "")
        };

    public i18TextTable[] frText = 
        { 
        new i18TextTable("dateiToolStripMenuItem","Fichier",                                                       "charger ou enregistrer - contrôler les instructions, les images ou les sous-programmes"),
        new i18TextTable("bearbeitenToolStripMenuItem","Modifier",                                                 "modifier les instructions"),
        new i18TextTable("prüfplanToolStripMenuItem","Macro",                                                      "supprimer des instructions, créer des macros"),
        new i18TextTable("werkzeugeToolStripMenuItem","Outils",                                                     "lancer des programmes externes"),
        new i18TextTable("spracheToolStripMenuItem","Langue",                                                       "changer de langue"),
        new i18TextTable("öffnenToolStripMenuItem","ouvrir",                                                        "charger des instructions"),
        new i18TextTable("sichernToolStripMenuItem","enregistrer",                                                  "enregistrer des instructions"),
        new i18TextTable("sichernAlsToolStripMenuItem","enregistrer sous...",                                       "enregistrer vers un autre nom de fichier"),
        new i18TextTable("importUnterprogrammToolStripMenuItem","importer un sous-programme",                       "charger un sous-programme"),
        new i18TextTable("exportUnterprogrammToolStripMenuItem","exporter un sous-programme",                       "enregistrer un sous-programme"),
        new i18TextTable("importBildToolStripMenuItem","importer une image",                                        "charger une image"),
        new i18TextTable("exportBildToolStripMenuItem","exporter une image",                                        "enregistrer une image"),
        new i18TextTable("neuToolStripMenuItem","nouveau",                                                          "ajouter une nouvelle instruction"),
        new i18TextTable("umbenennenToolStripMenuItem","renommer",                                                  "renommer un élément"),
        new i18TextTable("kopierenToolStripMenuItem","copier",                                                      "copier un élément dans le Presse-papiers"),
        new i18TextTable("einfügenToolStripMenuItem","coller",                                                      "coller un élément"),
        new i18TextTable("ausschneidenToolStripMenuItem","couper",                                                  "éliminer un élément et le placer dans le Presse-papiers"),
        new i18TextTable("löschenToolStripMenuItem","supprimer",                                                    "supprimer un élément"),
        new i18TextTable("anlernenToolStripMenuItem","programmer",                                                  "programmer un élément"),
        new i18TextTable("alleAnlernenToolStripMenuItem","programmer tout",                                         "programmer tous les éléments"),
        new i18TextTable("textErsetzenToolStripMenuItem","remplacer des chaînes",                                   "remplacer des chaînes dans l’élément actuel et les sous-nœuds"),
        new i18TextTable("renameToolStripMenuItem","renommer",                                                      "renommer un élément"),
        new i18TextTable("copyToolStripMenuItem","copier",                                                          "copier un élément dans le Presse-papiers"),
        new i18TextTable("pasteToolStripMenuItem","coller",                                                         "coller un élément"),
        new i18TextTable("cutToolStripMenuItem","couper",                                                           "éliminer un élément et le placer dans le Presse-papiers"),
        new i18TextTable("deleteToolStripMenuItem","supprimer",                                                     "supprimer un élément"),
        new i18TextTable("teachToolStripMenuItem","programmer",                                                     "programmer un élément"),
        new i18TextTable("neuToolStripMenuItem1","nouveau",                                                         "supprimer toutes les instructions"),
        new i18TextTable("makroAufzeichnungStartenToolStripMenuItem","lancer l’enregistrement",                     "lancer l’enregistrement d'une macro"),
        new i18TextTable("makroAufzeichnungBeendenToolStripMenuItem","arrêter l’enregistrement",                    "arrêter l’enregistrement"),
        new i18TextTable("makroAusführenToolStripMenuItem","exécuter une macro",                                    "exécuter une macro sur l’ensemble d’instructions actuel"),
        new i18TextTable("makroAufVerzeichnisAnwendenToolStripMenuItem","exécuter une macro sur des fichiers",      "exécuter une macro sur les fichiers sélectionnés d'un fichier"),
        new i18TextTable("deutschToolStripMenuItem","allemand",                                                     ""),
        new i18TextTable("englischToolStripMenuItem","anglais",                                                     ""),
        new i18TextTable("französischToolStripMenuItem","français",                                                 ""),
        new i18TextTable("spanischToolStripMenuItem","spanisch",                                                    ""),
                                                                       
        new i18TextTable("neueKameraMenuItem","caméra",                                                             ""),
        new i18TextTable("neueVerküpfungMenuItem","expression",                                                     ""),
        new i18TextTable("neueAuswertungMenuItem","résultat",                                                       ""),
        new i18TextTable("neueKnotenMenuItem","nœud",                                                               ""),
        new i18TextTable("neueAnzeigeMenuItem","affichage",                                                         ""),
        new i18TextTable("neueVariableMenuItem","variable",                                                         ""),
        new i18TextTable("neueCommentMenuItem","commentaire",                                                       ""),
                                                                       
        new i18TextTable("toolStripButton1","","charger un fichier d’instructions"),
        new i18TextTable("toolStripButton2","","enregistrer une instruction dans un fichier"),
        new i18TextTable("toolStripButton3","","image on/off"),
        new i18TextTable("toolStripButton4","","stocker une image dans la mémoire tampon"),
        new i18TextTable("toolStripButton5","","récupérer une image dans la mémoire tampon"),
        new i18TextTable("toolStripButton6","","mesurer/configurer"),
        new i18TextTable("toolStripButton7","","ouvrir/fermer la fenêtre des résultats"),
        new i18TextTable("toolStripButton8","","menu on/off"),
        new i18TextTable("toolStripButton9","","fichier journal on/off"),
        new i18TextTable("toolStripButton10","","changer le mode du curseur"),
        new i18TextTable("toolStripButton11","","zoom avant"),
        new i18TextTable("toolStripButton12","","zoom arrière"),
        new i18TextTable("toolStripButton13","","lancer le débogage"),
        new i18TextTable("toolStripButton14","","déboguer une seule étape"),
        new i18TextTable("toolStripButton15","","déboguer jusqu'au point de rupture ou jusqu’à la fin"),
        new i18TextTable("toolStripButton16","","arrêter le débogage"),
        new i18TextTable("toolStripButton17","","définir/supprimer un point de rupture"),
        new i18TextTable("toolStripTextBox1","","incrémenter/décrémenter une variable"),
        new i18TextTable("tab1","","afficher une scène"),
        new i18TextTable("tab2","","éditeur"),

        new i18TextTable("Knoten0","ensemble d’instructions",                                                       ""),
        new i18TextTable("PtGlobal","global",                                                                       ""),
        new i18TextTable("PtTopInstructions","instructions",                                                        ""),
        new i18TextTable("PtSubroutines","sous-programmes",                                                         ""),
        new i18TextTable("PtVariable","variables",                                                                  ""),
        new i18TextTable("PtLocaleVariable","variables locales",                                                    ""),
        new i18TextTable("dialogTitleNew","nouveau...",                                                             ""),
        new i18TextTable("dialogTitlePaste","coller sous...",                                                       ""),
        new i18TextTable("dialogTitleRename","renommer en...",                                                      ""),
        new i18TextTable("dialogTitleStringReplace","remplacer une chaîne",                                         ""),
        new i18TextTable("que_PP_delete","Voulez-vous vraiment supprimer toutes les instructions\u00A0?",           ""),
        new i18TextTable("que_PP_macro_mask",  "nom du fichier ou masque",                                          ""),
        new i18TextTable("status_saved","enregistré\u00A0: ",                                                       ""),
        new i18TextTable("endDebug","fin du test",                                                                  ""),
        new i18TextTable("titleReScan","appliquer des changements",                                                 ""),
        new i18TextTable("textReScan","attention !!! appliquer des changements ou revenir en arrière. Les informations programmées issues d’instructions renommées ou copiées sont perdues.", ""),
        new i18TextTable("titleShutDown","Arrêter",                                                                 ""),
        new i18TextTable("textShutDown","Voulez-vous arrêter le PC\u00A0?",                                         ""),
        new i18TextTable("vce_label1","élément d’instruction\u00A0:",                                               ""),
        new i18TextTable("vce_label2","nom du paramètre\u00A0:",                                                    ""),
        new i18TextTable("vce_label3","minimum\u00A0:",                                                             ""),
        new i18TextTable("vce_label4","maximum :",                                                                  ""),
        new i18TextTable("vce_label5","étape\u00A0:",                                                               ""),
        new i18TextTable("vce_label6","valeur actuelle\u00A0:",                                                     ""),
        new i18TextTable("vce_groupBox1","événement",                                                               ""),
        new i18TextTable("vce_radioButton1","aucun",                                                                ""),
        new i18TextTable("vce_radioButton2","recalculer un élément",                                                ""),
        new i18TextTable("vce_radioButton3","mesure unique",                                                        ""),
        new i18TextTable("vce_button1","OK",                                                                        ""),
        new i18TextTable("vce_button2","Annuler",                                                                   ""),

        new i18TextTable("",                 "",                                                                    "")
        };
    /// <summary>
    /// Spanish table.
    /// </summary>
    public i18TextTable[] esText = 
        { 
        new i18TextTable("dateiToolStripMenuItem","Archivo",                                                       "cargar o guardar instrucciones de verificación, imágenes o subrutinas"),
        new i18TextTable("bearbeitenToolStripMenuItem","Editar",                                                 "editar instrucciones"),
        new i18TextTable("prüfplanToolStripMenuItem","Macro",                                                      "borrar instrucciones, crear macros"),
        new i18TextTable("werkzeugeToolStripMenuItem","Herramientas",                                                     "iniciar programas externos"),
        new i18TextTable("spracheToolStripMenuItem","Idioma",                                                       "cambiar idioma"),
        new i18TextTable("öffnenToolStripMenuItem","abrir",                                                        "cargar instrucciones"),
        new i18TextTable("sichernToolStripMenuItem","guardar",                                                  "guardar instrucciones"),
        new i18TextTable("sichernAlsToolStripMenuItem","guardar como...",                                       "guardar con otro nombre de archivo"),
        new i18TextTable("importUnterprogrammToolStripMenuItem","importar subrutina",                       "cargar subrutina"),
        new i18TextTable("exportUnterprogrammToolStripMenuItem","exportar subrutina",                       "guardar subrutina"),
        new i18TextTable("importBildToolStripMenuItem","importar imagen",                                        "cargar imagen"),
        new i18TextTable("exportBildToolStripMenuItem","exportar imagen",                                        "guardar imagen"),
        new i18TextTable("neuToolStripMenuItem","nuevo",                                                          "añadir nueva instrucción"),
        new i18TextTable("umbenennenToolStripMenuItem","renombrar",                                                  "renombrar elemento"),
        new i18TextTable("kopierenToolStripMenuItem","copiar",                                                      "copiar elemento al portapapeles"),
        new i18TextTable("einfügenToolStripMenuItem","pegar",                                                      "pegar elemento"),
        new i18TextTable("ausschneidenToolStripMenuItem","cortar",                                                  "eliminar elemento del portapapeles"),
        new i18TextTable("löschenToolStripMenuItem","borrar",                                                    "borrar elemento"),
        new i18TextTable("anlernenToolStripMenuItem","enseñar",                                                  "enseñar elemento"),
        new i18TextTable("alleAnlernenToolStripMenuItem","enseñar todo",                                         "enseñar todos los elementos"),
        new i18TextTable("textErsetzenToolStripMenuItem","reemplazar cadenas",                                   "reemplazar cadenas en elemento actual y subnodos"),
        new i18TextTable("renameToolStripMenuItem","renombrar",                                                    "renombrar elemento"),
        new i18TextTable("copyToolStripMenuItem","copiar",                                                        "copiar elemento al portapapeles"),
        new i18TextTable("pasteToolStripMenuItem","pegar",                                                       "pegar elemento"),
        new i18TextTable("cutToolStripMenuItem","cortar",                                                         "eliminar elemento del portapapeles"),
        new i18TextTable("deleteToolStripMenuItem","borrar",                                                    "borrar elemento"),
        new i18TextTable("teachToolStripMenuItem","enseñar",                                                      "enseñar elemento"),
        new i18TextTable("neuToolStripMenuItem1","nuevo",                                                         "eliminar todas las instrucciones"),
        new i18TextTable("makroAufzeichnungStartenToolStripMenuItem","iniciar grabación",     "comenzar a grabar una macro"),
        new i18TextTable("makroAufzeichnungBeendenToolStripMenuItem","detener grabación",      "parar de grabar"),
        new i18TextTable("makroAusführenToolStripMenuItem","ejecutar macro",                 "ejecutar una macro en el conjunto actual de instrucciones"),
        new i18TextTable("makroAufVerzeichnisAnwendenToolStripMenuItem","ejecutar macro en archivos","ejecutar una macro en archivos seleccionados en una carpeta"),
        new i18TextTable("deutschToolStripMenuItem","alemán",                                                     ""),
        new i18TextTable("englischToolStripMenuItem","inglés",                                                     ""),
        new i18TextTable("französischToolStripMenuItem","francés",                                                 ""),
        new i18TextTable("spanischToolStripMenuItem","español",                                                    ""),

        new i18TextTable("neueKameraMenuItem","cámara",""),
        new i18TextTable("neueVerküpfungMenuItem","expresión",""),
        new i18TextTable("neueAuswertungMenuItem","resultado",""),
        new i18TextTable("neueKnotenMenuItem","nodo",""),
        new i18TextTable("neueAnzeigeMenuItem","visualización",""),
        new i18TextTable("neueVariableMenuItem","variable",""),
        new i18TextTable("neueCommentMenuItem","comentario",""),

        new i18TextTable("toolStripButton1","","cargar un archivo con instrucciones"),
        new i18TextTable("toolStripButton2","","guardar instrucción en un archivo"),
        new i18TextTable("toolStripButton3","","imagen en directo act./desact."),
        new i18TextTable("toolStripButton4","","almacenar imagen en búfer"),
        new i18TextTable("toolStripButton5","","obtener imagen desde búfer"),
        new i18TextTable("toolStripButton6","","medición/configuración"),
        new i18TextTable("toolStripButton7","","ventana con resultados abierta/cerrada"),
        new i18TextTable("toolStripButton8","","menú act./desact."),
        new i18TextTable("toolStripButton9","","archivo con inicio/cierre de sesión"),
        new i18TextTable("toolStripButton10","","cambiar modo de cursor"),
        new i18TextTable("toolStripButton11","","zoom+"),
        new i18TextTable("toolStripButton12","","zoom-"),
        new i18TextTable("toolStripButton13","","depurar inicio"),
        new i18TextTable("toolStripButton14","","depurar un incremento"),
        new i18TextTable("toolStripButton15","","depurar en punto de ruptura o final"),
        new i18TextTable("toolStripButton16","","depurar detener"),
        new i18TextTable("toolStripButton17","","establecer/borrar punto de ruptura"),
        new i18TextTable("toolStripTextBox1","","variable increm./disminución"),
        new i18TextTable("tab1","","visualizar escena"),
        new i18TextTable("tab2","","editor"),

        new i18TextTable("Knoten0","conjuntoinstrucción",                                                              ""),
        new i18TextTable("PtGlobal","global",                                                                          ""),
        new i18TextTable("PtTopInstructions","instrucciones",                                                          ""),
        new i18TextTable("PtSubroutines","subrutinas",                                                                 ""),
        new i18TextTable("PtVariable","variables",                                                                     ""),
        new i18TextTable("PtLocaleVariable","variables locales",                                                       ""),
        new i18TextTable("dialogTitleNew","nuevo...",																   ""),
        new i18TextTable("dialogTitlePaste","pegar como...",                                                           ""),
        new i18TextTable("dialogTitleRename","cambiar nombre a...",                                                    ""),
        new i18TextTable("dialogTitleStringReplace","reemplazar cadena",                                               ""),
        new i18TextTable("que_PP_delete","¿Seguro que desea borrar todas las instrucciones?",                          ""),
        new i18TextTable("que_PP_macro_mask","nombre de archivo o máscara",                                            ""),
        new i18TextTable("status_saved","guardado: ",                                                                  ""),
        new i18TextTable("endDebug","fin de prueba",                                                                   ""),
        new i18TextTable("titleReScan","aplicar cambios",                                                              ""),
        new i18TextTable("textReScan","¡atención! aplicar cambios o retroceder. Se ha perdido la información de programación de instrucciones renombradas o copiadas.", ""),
        new i18TextTable("titleShutDown","Desconectar",                                                                ""),
        new i18TextTable("textShutDown","¿Apagar PC?",                                                                 ""),
        new i18TextTable("vce_label1","elemento de instrucción:",                                                      ""),
        new i18TextTable("vce_label2","nombre de parámetro:",                                                          ""),
        new i18TextTable("vce_label3","mínimo:",                                                                       ""),
        new i18TextTable("vce_label4","máximo:",                                                                       ""),
        new i18TextTable("vce_label5","incremento:",                                                                   ""),
        new i18TextTable("vce_label6","valor actual:",                                                                 ""),
        new i18TextTable("vce_groupBox1","evento",                                                                     ""),
        new i18TextTable("vce_radioButton1","ninguno",                                                                 ""),
        new i18TextTable("vce_radioButton2","recalc. elemento",                                                        ""),
        new i18TextTable("vce_radioButton3","medición única",                                                          ""),
        new i18TextTable("vce_button1","Ok",                                                                           ""),
        new i18TextTable("vce_button2","Cancelar",                                                                     ""),

        new i18TextTable("",                 "",                                                                       "")
        };

    /// <summary>
    /// Returns the caption for a control identifier in the requested language, or an empty string
    /// when no row matches. For example, ("sichernToolStripMenuItem", LCODE_EN) gives "save". The
    /// name must not be null, because CompareTo is called on it.
    /// </summary>
    public string GetI18Text(string name, Pt2dClient.PtLanguageCode lCode)
        {
        // German is the starting table. The three tests below replace it only for English, French
        // or Spanish, so any other value of lCode keeps the German captions and never yields an
        // empty result just because of the language.
        i18TextTable[] sprache = deText;
        int i;
        // Starts as "" so that an unknown key returns an empty string rather than null. The same
        // "" also comes back for a row whose caption is blank, such as "toolStripButton1", whose
        // entry holds only a tooltip, so callers cannot tell the two cases apart.
        string i18txt = "";
        // Three separate ifs rather than else-if. Because lCode holds one value, at most one of
        // them fires, and their order has no effect on which table is chosen.
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_EN) sprache = enText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_FR) sprache = frText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_ES) sprache = esText;
        // Visits every row, the trailing all-empty row included, with no early exit. Count() is
        // the LINQ extension on the array and gives its length; the work is linear in the table
        // size on every call.
        for (i = 0; i < sprache.Count(); i++)
            {
            // String.CompareTo uses the current culture's comparison and is case-sensitive, so
            // "SichernToolStripMenuItem" would find nothing. Because the loop does not stop on a
            // match, a key listed twice would return the caption of its later row. A null name
            // throws here on the first row. An empty name matches only the final all-empty row and
            // yields "".
            if (name.CompareTo(sprache[i].controlName) == 0) i18txt = sprache[i].text;
            }
        // The caption of the last matching row, or "" when no row matched or the matching row has
        // no caption.
        return (i18txt);
        }

    /// <summary>
    /// Reverse lookup: finds the identifier whose caption in the chosen language equals text. It is
    /// used to turn a displayed string back into a key. The caption must be in the language passed:
    /// GetI18NameID("Datei", LCODE_EN) finds nothing, because the English table holds "File", and
    /// returns "Datei" unchanged. Text must not be null, because CompareTo is called on it.
    /// </summary>
    public string GetI18NameID(string text, Pt2dClient.PtLanguageCode lCode)
        {
        // Same language choice as in GetI18Text: German unless lCode is English, French or
        // Spanish.
        i18TextTable[] sprache = deText;
        int i;
        // When no caption matches, the caller gets its own text back rather than an empty string.
        // For example, GetI18NameID("xyz", LCODE_EN) returns "xyz", so the result is always
        // non-null for non-null input.
        string i18ID = text;            // fallback
        // At most one of these three assignments runs, since lCode has a single value.
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_EN) sprache = enText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_FR) sprache = frText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_ES) sprache = esText;
        // Scans the whole table with no break, because the last matching row has to win; stopping
        // at the first match would change results for duplicated captions.
        for (i = 0; i < sprache.Count(); i++)
            {
            // Captions are not unique, so the last row with that caption decides. German "Neu"
            // gives "neuToolStripMenuItem1", and "Umbenennen" gives "dialogTitleRename", not
            // "umbenennenToolStripMenuItem". This lookup is therefore not the inverse of
            // GetI18Text for shared captions. An empty text matches every caption-less row, and
            // the final all-empty row wins, giving "". Comparison is culture-based and
            // case-sensitive, so "file" does not match "File".
            if (text.CompareTo(sprache[i].text) == 0) i18ID = sprache[i].controlName;
            }
        // Either the identifier of the last row whose caption matched, or the unchanged input.
        return (i18ID);
        }

    /// <summary>
    /// Returns the tooltip for an identifier in the chosen language. ("kopierenToolStripMenuItem",
    /// LCODE_EN) gives "copy item to clipboard", and ("toolStripButton11") with a German or
    /// unrecognized code gives "Zoom+". The result is "" both for an unknown key and for rows that
    /// have no tooltip, such as "deutschToolStripMenuItem" or the dialog and message keys. The name
    /// must not be null, because CompareTo is called on it.
    /// </summary>
    public string GetI18ToolTip(string name, Pt2dClient.PtLanguageCode lCode)
        {
        // Same table selection as the other two lookups, German by default.
        i18TextTable[] sprache = deText;
        int i;
        // The empty default is returned unchanged when nothing matches, so a caller can assign the
        // result to a control's tooltip directly without a null check.
        string i18txt= "";
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_EN) sprache = enText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_FR) sprache = frText;
        if (lCode == Pt2dClient.PtLanguageCode.LCODE_ES) sprache = esText;
        // Visits all rows; an empty name ends up matching the trailing all-empty row and so still
        // yields "".
        for (i = 0; i < sprache.Count(); i++)
            {
            // Keys are compared with the current culture and are case-sensitive. Only the toolTip
            // field of a matching row is read, so a row whose caption is filled but whose tooltip
            // is blank, such as "PtGlobal", yields "" here even though GetI18Text finds it.
            if (name.CompareTo(sprache[i].controlName) == 0) i18txt = sprache[i].toolTip;
            }
        // The tooltip of the last row whose key matched, or "" when none did.
        return (i18txt);
        }
    }
}
