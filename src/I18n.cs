/*
 * Keeps one static table of interface texts, each key mapped to one translation per supported
 * language, plus a current language code that picks which column every lookup reads. Init settles
 * that code from a saved value or the operating system's UI culture, replaces unknown codes with
 * English, and then publishes every text into the application's merged resources for XAML.
 * Code-behind calls T for single texts, optionally filling numbered placeholders. Fix and FixKey
 * take a stored label written in any supported language and return the active wording or the
 * language-neutral key. All state is static: the language code, the table, and the one resource
 * dictionary last published.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace EllaVan
{
    // Localization: languages and texts of EllaVan.
    //
    // All visible texts live in the dictionary S, one translation per language,
    // in the order from <see cref="Languages"/>. T(key) returns the text of the active
    // language; for an unknown language it falls back to the first one (German). ApplyToResources()
    // exposes every text additionally to XAML as a resource {DynamicResource T_<key>}, so
    // switching the language while running updates the whole interface.
    //
    // The menu labels were saved as fixed strings in the config; Fix() translates
    // these stored strings into the active language.
    internal static class I18n
    {
        // Languages: (code, name in the language itself), in the order of the translation lists.
        public static readonly string[][] Languages = new[]
        {
            new[] { "de", "Deutsch" },
            new[] { "en", "English" },
            new[] { "it", "Italiano" },
            new[] { "es", "Español" },
            new[] { "fr", "Français" },
            new[] { "tr", "Türkçe" }
        };

        /// <summary>
        /// Two-letter code that selects the column of S read by T, and through T the values
        /// ApplyToResources publishes. It starts as "de", so any T or ApplyToResources call made
        /// before Init yields German texts from column 0. The setter is private and only Init
        /// assigns it, so changing the language while running means calling Init with the new code,
        /// which also republishes the resources. After Init the value is always one of the codes in
        /// Languages, because Init replaces anything unknown with "en".
        /// </summary>
        public static string Lang { get; private set; } = "de";

        // Keys whose wording was stored to disk in the config.
        private static readonly string[] FixKeys =
        {
            "unknown_artist", "unknown_album", "unknown_genre",
            "type_image", "type_video", "type_other", "type_file",
            "cat_images", "cat_videos"
        };

        /// <summary>
        /// The one resource dictionary this class last added to the application's merged
        /// dictionaries. It stays null until ApplyToResources has run once while an application
        /// object exists. Keeping the reference lets the next call remove exactly that instance, so
        /// merged dictionaries added by other code are left alone and language sets don't
        /// accumulate with each switch. Only ApplyToResources reads or writes it.
        /// </summary>
        private static ResourceDictionary? _dict;

        /// <summary>
        /// Picks a supported language from the operating system's UI culture; Init calls it when
        /// the saved value is null or empty. It never returns an unsupported code. Anything that
        /// matches none of the six codes falls back to English, not German, which differs from the
        /// column fallback inside T. The result is a plain code that can be stored, passed to Init
        /// or shown through NameOf.
        /// </summary>
        public static string Detect()
        {
            // TwoLetterISOLanguageName drops the region, so "de-AT", "de-CH" and "de-DE" all give
            // "de", and "fr-CA" gives "fr". Lowercasing with the invariant culture makes the
            // result independent of the current culture's casing rules. It also lines it up with
            // the lowercase codes in Languages, because the comparison on the next line is ordinal
            // and case-sensitive.
            var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            // Linear scan over the six entries that compares only the code column; on a match the
            // detected code is returned, which equals l[0]. Example: a UI culture of "es-MX"
            // yields "es", found at position 3, so Spanish is used and T later reads column 3 of
            // every array.
            foreach (var l in Languages) if (l[0] == code) return code;
            // Reached for every UI language without its own column. For example "pt-BR" gives
            // "pt", which matches no entry, so such users start in English rather than German.
            // Changing this fallback changes the first-start language. It does not change what
            // Init does with an unknown saved code, which Init replaces with "en" itself.
            return "en";
        }

        /// <summary>
        /// Sets the active language and publishes the texts. It must run after the WPF application
        /// object exists, because ApplyToResources returns without publishing when
        /// Application.Current is null. In that case the T_ resources stay missing until a later
        /// call. The argument is a language code, or null or empty when none is stored yet. Calling
        /// it again with another code switches the language at run time and replaces the previously
        /// published dictionary.
        /// </summary>
        public static void Init(string? saved)
        {
            // Null or empty means the OS culture decides. Any other string is taken exactly as
            // given, with no trimming or lowercasing. The null-forgiving operator only quiets the
            // nullable analysis, since this branch already excludes null. Examples: Init(null) on
            // a French UI culture sets "fr"; Init("") behaves the same; Init("tr") sets "tr"
            // whatever the OS language is.
            Lang = string.IsNullOrEmpty(saved) ? Detect() : saved!;
            // Validates the result against Languages, so Lang is always a known code afterwards.
            // Because the match is exact, values such as "DE", " de", "de-DE" or "pt" are all
            // replaced by "en". Detect cannot produce an unknown code, so only the saved branch
            // can reach this replacement. Without it, T would read German through its index clamp
            // while NameOf(Lang) would show the raw code.
            if (Index(Lang) < 0) Lang = "en";
            // Publishing comes last so the dictionary is built from the final, validated Lang. If
            // this step were skipped or moved before the check, XAML would show the previously
            // published language, or the clamped German column, while T in code already returned
            // the new one.
            ApplyToResources();
        }

        /// <summary>
        /// Returns a language's name written in that language: "fr" gives "Français", "tr" gives
        /// "Türkçe". The result does not depend on Lang, so these names read the same whichever
        /// language is active. An unknown code comes back unchanged, e.g. "pt" gives "pt".
        /// </summary>
        public static string NameOf(string code)
        {
            // Same ordinal, case-sensitive match on the code column as Detect and Index, so "FR"
            // is not found and is returned as written.
            foreach (var l in Languages) if (l[0] == code) return l[1];
            // Returning the input means the call neither throws nor substitutes a default name for
            // codes outside the list.
            return code;
        }

        /// <summary>
        /// Maps a language code to its column in every translation array of S, and returns -1 when
        /// the code is unknown. The column order is the order of Languages. Inserting or reordering
        /// a language there therefore needs the same change in every array of S; otherwise T
        /// returns texts from the wrong language, or reads past the end of an array that is too
        /// short.
        /// </summary>
        private static int Index(string code)
        {
            // T calls this once per lookup, and ApplyToResources calls T once per key in S, so one
            // publish runs this scan once for every entry. Examples: "de" gives 0, "it" gives 2,
            // "tr" gives 5. The comparison is the string equality operator, which is ordinal.
            for (var i = 0; i < Languages.Length; i++) if (Languages[i][0] == code) return i;
            // -1 is a sentinel that callers handle themselves: Init replaces the language with
            // "en", and T clamps the value to column 0.
            return -1;
        }

        /// <summary>
        /// Looks up a text by key in the active language. When arguments are given, it formats the
        /// text with string.Format. Placeholders are numbered and may appear in a different order
        /// per language. The Turkish pl_loaded text, for instance, places {1} before {0}, so
        /// arguments must be passed in the numbered order, not in sentence order. A missing key is
        /// not treated as an error: the key itself is returned, so the interface shows the key
        /// instead of failing.
        /// </summary>
        public static string T(string key, params object[] args)
        {
            // S is static readonly and filled by its initializer before any method here reads it,
            // so it is never null even though it is declared last. An unknown key returns the key
            // unchanged and ignores args, e.g. T("missing", 3) gives "missing". Lookup uses the
            // dictionary's default comparer, which is ordinal and case-sensitive, so "Burn" does
            // not find "burn".
            if (!S.TryGetValue(key, out var arr)) return key;
            // Recomputed on every call rather than cached, so a Lang set by a later Init takes
            // effect at once for every text produced in code.
            var i = Index(Lang);
            // Math.Max turns the -1 of an unknown language into column 0, which is German. Every
            // array in S must hold exactly one entry per language. An array with fewer than six
            // entries would throw IndexOutOfRangeException for the later languages, e.g. a
            // five-entry array read while Lang is "tr" (index 5).
            var text = arr[Math.Max(0, i)];
            // Without arguments the raw text is returned with its placeholders intact:
            // T("n_items") in English gives "{0} items". With arguments, T("n_items", 5) takes
            // Index("en") = 1, picks "{0} items" and returns "5 items". string.Format throws
            // FormatException when a text refers to more arguments than were passed, e.g.
            // T("n_added_skipped", 3) fails on {1}. Numbers are formatted with the current
            // culture, not Lang, so on a German system with English texts 2.5 appears as "2,5".
            // Explicitly passing a null array is treated like no arguments.
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        // Translates known stored menu labels (from the config) into the active language.
        public static string Fix(string? value)
        {
            // Null and empty pass straight through. The null-forgiving operator only satisfies the
            // non-nullable return type, so a null input still yields null.
            if (string.IsNullOrEmpty(value)) return value!;
            // Checks every listed key against every language's wording, so a label stored while
            // another language was active is still recognised. With Lang "en", a stored
            // "Unbekannter Interpret" becomes T("unknown_artist") = "Unknown artist"; with Lang
            // "de" the same string comes back. Matching is ordinal and case-sensitive and stops at
            // the first hit in FixKeys order. "Video" is both a type_video wording and the Italian
            // cat_videos wording; type_video is checked first, so "Video" maps there. Every
            // FixKeys entry must exist in S, or S[key] throws KeyNotFoundException.
            foreach (var key in FixKeys)
                foreach (var s in S[key])
                    if (string.Equals(s, value, StringComparison.Ordinal)) return T(key);
            // Values that match none of the known wordings are returned unchanged. That includes
            // near misses such as "unknown artist" in lower case or "Unknown artist " with a
            // trailing space, because the comparison above is exact.
            return value!;
        }

        /// <summary>
        /// Runs the same search as Fix but returns the key instead of the translated text, giving a
        /// language-neutral identifier: "Bilinmeyen albüm" and "Album sconosciuto" both give
        /// "unknown_album". Unlike Fix, both an unmatched value and empty input yield null, so a
        /// caller can tell a recognised label from anything else. The loop order matches Fix, so
        /// the two methods always agree on which key a value belongs to, and T(FixKey(v)!) equals
        /// Fix(v) for every recognised v.
        /// </summary>
        public static string? FixKey(string? value)
        {
            // Empty string and null are both treated as no stored label and return null rather
            // than the input, which is where FixKey and Fix differ for empty input.
            if (string.IsNullOrEmpty(value)) return null;
            // As in Fix, the first key in FixKeys whose list contains the value wins. Recognition
            // depends on the literal strings currently in S. Editing the wording of any of these
            // nine entries means values stored with the old wording no longer match and are
            // returned unchanged by Fix, or as null here. Adding a key to FixKeys widens what both
            // methods recognise.
            foreach (var key in FixKeys)
                foreach (var s in S[key])
                    if (string.Equals(s, value, StringComparison.Ordinal)) return key;
            // null signals no match. A caller that needs the original text afterwards has to keep
            // its own copy, because it is not returned here.
            return null;
        }

        // Provides the texts as DynamicResource T_<key> and replaces previous language sets.
        public static void ApplyToResources()
        {
            // Without a WPF Application there are no application resources to merge into. The
            // method then returns without publishing and without changing _dict, so a later call
            // with an application present adds its dictionary as if it were the first. T, Fix and
            // FixKey keep working in that state; only the XAML side is left out.
            if (Application.Current == null) return;

            // A fresh dictionary is built on every call instead of overwriting values in the old
            // one. The previous language set can then be taken out as a whole, and no key from an
            // earlier publish survives if it was removed from S.
            var dict = new ResourceDictionary();
            // One entry per key in S, named "T_" plus the key, e.g. T_burn = "Burn" with Lang
            // "en". Values come from T without arguments, so texts with placeholders keep them
            // literally, e.g. T_n_items = "{0} items". Any text that needs a number filled in has
            // to come from T in code. A key added to S is published automatically on the next
            // call, without further registration.
            foreach (var kv in S) dict["T_" + kv.Key] = T(kv.Key);

            // Merged dictionaries of the application-level resources, which WPF searches for
            // resource keys that aren't found in an element's own or its ancestors' resources.
            var merged = Application.Current.Resources.MergedDictionaries;
            // Removes only the instance published last time, by reference. If it is no longer in
            // the collection, Remove returns false and nothing else changes. Without this step
            // every language switch would add another dictionary, and the collection would grow by
            // one per switch while the old texts stayed loaded.
            if (_dict != null) merged.Remove(_dict);
            // The dictionary is added at the end. For duplicate keys WPF uses the last merged
            // dictionary, so these texts win over any T_ key defined in earlier ones. Changing
            // MergedDictionaries makes WPF re-resolve DynamicResource references, which is what
            // updates open windows to the new language. References written as StaticResource are
            // resolved once and keep the old text.
            merged.Add(dict);
            // Remembers the published instance so the next call can remove it. Only this
            // assignment and the removal above use _dict, and it changes only when a new
            // dictionary has actually been added.
            _dict = dict;
        }

        // Texts: key -> translations in the order of Languages.
        private static readonly Dictionary<string, string[]> S = new Dictionary<string, string[]>
        {
            ["my_music"] = new[] { "Meine Musik", "My music", "La mia musica", "Mi música", "Ma musique", "Müziğim" },
            ["btn_support"] = new[] { "♥  Unterstützen", "♥  Support", "♥  Sostieni", "♥  Apoyar", "♥  Soutenir", "♥  Destek ol" },
            ["support_tip"] = new[] { "Auf Ko-fi unterstützen — vielen Dank!", "Support on Ko-fi — thank you!", "Sostieni su Ko-fi — grazie!", "Apoya en Ko-fi — ¡gracias!", "Soutenir sur Ko-fi — merci !", "Ko-fi'de destek ol — teşekkürler!" },
            ["burn"] = new[] { "Brennen", "Burn", "Masterizza", "Grabar", "Graver", "Yaz" },
            ["m_organize"] = new[] { "Organisieren", "Organize", "Organizza", "Organizar", "Organiser", "Düzenle" },
            ["m_libraries"] = new[] { "Bibliotheken verwalten", "Manage libraries", "Gestisci librerie", "Administrar bibliotecas", "Gérer les bibliothèques", "Kitaplıkları yönet" },
            ["m_apply_info"] = new[] { "Änderungen an Medieninformationen übernehmen", "Apply media information changes", "Applica modifiche alle informazioni", "Aplicar cambios de información", "Appliquer les modifications des infos", "Medya bilgisi değişikliklerini uygula" },
            ["m_sort_by"] = new[] { "Sortieren nach", "Sort by", "Ordina per", "Ordenar por", "Trier par", "Sırala" },
            ["title"] = new[] { "Titel", "Title", "Titolo", "Título", "Titre", "Başlık" },
            ["file_name"] = new[] { "Dateiname", "File name", "Nome file", "Nombre de archivo", "Nom de fichier", "Dosya adı" },
            ["path"] = new[] { "Pfad", "Path", "Percorso", "Ruta", "Chemin", "Yol" },
            ["m_nav"] = new[] { "Navigationsbereich anpassen...", "Customize navigation pane...", "Personalizza riquadro di navigazione...", "Personalizar panel de navegación...", "Personnaliser le volet de navigation...", "Gezinti bölmesini özelleştir..." },
            ["m_layout"] = new[] { "Layout", "Layout", "Layout", "Diseño", "Disposition", "Düzen" },
            ["queue"] = new[] { "Warteschlange", "Queue", "Coda", "Cola", "File d'attente", "Sıra" },
            ["m_options"] = new[] { "Optionen...", "Options...", "Opzioni...", "Opciones...", "Options...", "Seçenekler..." },
            ["m_default"] = new[] { "Als Standard-Programm festlegen...", "Set as default program...", "Imposta come programma predefinito...", "Establecer como programa predeterminado...", "Définir comme programme par défaut...", "Varsayılan program olarak ayarla..." },
            ["playlist"] = new[] { "Wiedergabeliste", "Playlist", "Playlist", "Lista de reproducción", "Playlist", "Çalma listesi" },
            ["m_pl_create"] = new[] { "Wiedergabeliste erstellen...", "Create playlist...", "Crea playlist...", "Crear lista...", "Créer une playlist...", "Çalma listesi oluştur..." },
            ["m_pl_open"] = new[] { "Wiedergabeliste öffnen...", "Open playlist...", "Apri playlist...", "Abrir lista...", "Ouvrir une playlist...", "Çalma listesi aç..." },
            ["m_pl_auto"] = new[] { "Automatische Wiedergabeliste erstellen", "Create automatic playlist", "Crea playlist automatica", "Crear lista automática", "Créer une playlist automatique", "Otomatik çalma listesi oluştur" },
            ["m_help"] = new[] { "Hilfe", "Help", "Aiuto", "Ayuda", "Aide", "Yardım" },
            ["m_check_updates"] = new[] { "Nach Updates suchen…", "Check for updates…", "Cerca aggiornamenti…", "Buscar actualizaciones…", "Rechercher des mises à jour…", "Güncellemeleri denetle…" },
            ["m_about"] = new[] { "Über EllaVan…", "About EllaVan…", "Informazioni su EllaVan…", "Acerca de EllaVan…", "À propos d'EllaVan…", "EllaVan hakkında…" },
            ["search"] = new[] { "Suchen", "Search", "Cerca", "Buscar", "Rechercher", "Ara" },
            ["media_library"] = new[] { "MEDIENBIBLIOTHEK", "MEDIA LIBRARY", "LIBRERIA MULTIMEDIALE", "BIBLIOTECA MULTIMEDIA", "MÉDIATHÈQUE", "MEDYA KİTAPLIĞI" },
            ["music"] = new[] { "Musik", "Music", "Musica", "Música", "Musique", "Müzik" },
            ["artist"] = new[] { "Interpret", "Artist", "Artista", "Artista", "Artiste", "Sanatçı" },
            ["artists"] = new[] { "Interpreten", "Artists", "Artisti", "Artistas", "Artistes", "Sanatçılar" },
            ["album"] = new[] { "Album", "Album", "Album", "Álbum", "Album", "Albüm" },
            ["albums"] = new[] { "Alben", "Albums", "Album", "Álbumes", "Albums", "Albümler" },
            ["genre"] = new[] { "Genre", "Genre", "Genere", "Género", "Genre", "Tür" },
            ["genres"] = new[] { "Genres", "Genres", "Generi", "Géneros", "Genres", "Türler" },
            ["length"] = new[] { "Länge", "Length", "Durata", "Duración", "Durée", "Süre" },
            ["type"] = new[] { "Typ", "Type", "Tipo", "Tipo", "Type", "Tür" },
            ["edit_media_info"] = new[] { "Medieninformationen bearbeiten", "Edit media information", "Modifica informazioni", "Editar información", "Modifier les informations", "Medya bilgilerini düzenle" },
            ["queue_head"] = new[] { "WARTESCHLANGE", "QUEUE", "CODA", "COLA", "FILE D'ATTENTE", "SIRA" },
            ["up_next"] = new[] { "ALS NÄCHSTES", "UP NEXT", "SUCCESSIVO", "A CONTINUACIÓN", "À SUIVRE", "SIRADAKİ" },
            ["no_queue"] = new[] { "Keine Warteschlange geladen.", "No queue loaded.", "Nessuna coda caricata.", "No hay cola cargada.", "Aucune file d'attente chargée.", "Yüklü sıra yok." },
            ["now_playing_head"] = new[] { "AKTUELLE WIEDERGABE", "NOW PLAYING", "IN RIPRODUZIONE", "REPRODUCIENDO", "EN COURS DE LECTURE", "ŞİMDİ ÇALIYOR" },
            ["no_title"] = new[] { "Kein Titel ausgewählt", "No title selected", "Nessun titolo selezionato", "Ningún título seleccionado", "Aucun titre sélectionné", "Başlık seçilmedi" },
            ["unknown_artist"] = new[] { "Unbekannter Interpret", "Unknown artist", "Artista sconosciuto", "Artista desconocido", "Artiste inconnu", "Bilinmeyen sanatçı" },
            ["unknown_album"] = new[] { "Unbekanntes Album", "Unknown album", "Album sconosciuto", "Álbum desconocido", "Album inconnu", "Bilinmeyen albüm" },
            ["unknown_genre"] = new[] { "Unbekanntes Genre", "Unknown genre", "Genere sconosciuto", "Género desconocido", "Genre inconnu", "Bilinmeyen tür" },
            ["unsaved_list"] = new[] { "Nicht gespeicherte Liste", "Unsaved list", "Lista non salvata", "Lista sin guardar", "Liste non enregistrée", "Kaydedilmemiş liste" },
            ["save_list"] = new[] { "Liste speichern", "Save list", "Salva lista", "Guardar lista", "Enregistrer la liste", "Listeyi kaydet" },
            ["n_items"] = new[] { "{0} Elemente", "{0} items", "{0} elementi", "{0} elementos", "{0} éléments", "{0} öğe" },
            ["n_tracks"] = new[] { "{0} Titel", "{0} tracks", "{0} brani", "{0} pistas", "{0} titres", "{0} parça" },
            ["n_artists"] = new[] { "{0} Interpreten", "{0} artists", "{0} artisti", "{0} artistas", "{0} artistes", "{0} sanatçı" },
            ["current"] = new[] { "Aktuell: {0}", "Now: {0}", "In corso: {0}", "Actual: {0}", "En cours : {0}", "Şu an: {0}" },
            ["queue_count"] = new[] { "{0} Titel in der Warteschlange.", "{0} tracks in the queue.", "{0} brani in coda.", "{0} pistas en la cola.", "{0} titres dans la file d'attente.", "Sırada {0} parça var." },
            ["type_audio"] = new[] { "Audio", "Audio", "Audio", "Audio", "Audio", "Ses" },
            ["type_video"] = new[] { "Video", "Video", "Video", "Vídeo", "Vidéo", "Video" },
            ["type_image"] = new[] { "Bild", "Image", "Immagine", "Imagen", "Image", "Resim" },
            ["type_other"] = new[] { "Andere Medien", "Other media", "Altri media", "Otros medios", "Autres médias", "Diğer medya" },
            ["type_media"] = new[] { "Medien", "Media", "Media", "Medios", "Médias", "Medya" },
            ["type_file"] = new[] { "Datei", "File", "File", "Archivo", "Fichier", "Dosya" },
            ["cat_images"] = new[] { "Bilder", "Images", "Immagini", "Imágenes", "Images", "Resimler" },
            ["cat_videos"] = new[] { "Videos", "Videos", "Video", "Vídeos", "Vidéos", "Videolar" },
            ["player_ready"] = new[] { "Player bereit.", "Player ready.", "Player pronto.", "Reproductor listo.", "Lecteur prêt.", "Oynatıcı hazır." },
            ["ready"] = new[] { "Bereit.", "Ready.", "Pronto.", "Listo.", "Prêt.", "Hazır." },
            ["scanning_libs"] = new[] { "Bibliotheken werden durchsucht...", "Scanning libraries...", "Scansione delle librerie...", "Analizando bibliotecas...", "Analyse des bibliothèques...", "Kitaplıklar taranıyor..." },
            ["libs_loaded"] = new[] { "Bibliotheken geladen: {0} Datei(en) gefunden.", "Libraries loaded: {0} file(s) found.", "Librerie caricate: {0} file trovati.", "Bibliotecas cargadas: {0} archivo(s) encontrado(s).", "Bibliothèques chargées : {0} fichier(s) trouvé(s).", "Kitaplıklar yüklendi: {0} dosya bulundu." },
            ["no_playable"] = new[] { "Keine abspielbaren Dateien vorhanden.", "No playable files available.", "Nessun file riproducibile.", "No hay archivos reproducibles.", "Aucun fichier lisible.", "Oynatılabilir dosya yok." },
            ["not_initialized"] = new[] { "Wiedergabe-Engine ist nicht bereit.", "Playback engine is not ready.", "Il motore di riproduzione non è pronto.", "El motor de reproducción no está listo.", "Le moteur de lecture n'est pas prêt.", "Oynatma motoru hazır değil." },
            ["paused"] = new[] { "Wiedergabe pausiert.", "Playback paused.", "Riproduzione in pausa.", "Reproducción en pausa.", "Lecture en pause.", "Oynatma duraklatıldı." },
            ["resumed"] = new[] { "Wiedergabe fortgesetzt.", "Playback resumed.", "Riproduzione ripresa.", "Reproducción reanudada.", "Lecture reprise.", "Oynatma sürdürüldü." },
            ["playing_started"] = new[] { "Wiedergabe gestartet: {0}", "Playing: {0}", "Riproduzione avviata: {0}", "Reproduciendo: {0}", "Lecture : {0}", "Çalınıyor: {0}" },
            ["file_not_found"] = new[] { "Datei nicht gefunden:\n{0}", "File not found:\n{0}", "File non trovato:\n{0}", "Archivo no encontrado:\n{0}", "Fichier introuvable :\n{0}", "Dosya bulunamadı:\n{0}" },
            ["error"] = new[] { "Fehler", "Error", "Errore", "Error", "Erreur", "Hata" },
            ["play_error"] = new[] { "Fehler beim Abspielen:\n\n{0}", "Playback error:\n\n{0}", "Errore di riproduzione:\n\n{0}", "Error de reproducción:\n\n{0}", "Erreur de lecture :\n\n{0}", "Oynatma hatası:\n\n{0}" },
            ["play_error_title"] = new[] { "Wiedergabefehler", "Playback error", "Errore di riproduzione", "Error de reproducción", "Erreur de lecture", "Oynatma hatası" },
            ["engine_error"] = new[]
            {
                "Die Multimedia-Engine konnte nicht geladen werden.\n\nBitte installiere EllaVan über das Setup neu (www.vendor.example/programme/). Falls das Problem weiterhin besteht, schreib an info@vendor.example mit folgender Information:\n\n{0}",
                "The multimedia engine could not be loaded.\n\nPlease reinstall EllaVan with the setup (www.vendor.example/programme/). If the problem persists, write to info@vendor.example with this information:\n\n{0}",
                "Impossibile caricare il motore multimediale.\n\nReinstalla EllaVan con il setup (www.vendor.example/programme/). Se il problema persiste, scrivi a info@vendor.example con queste informazioni:\n\n{0}",
                "No se pudo cargar el motor multimedia.\n\nReinstala EllaVan con el instalador (www.vendor.example/programme/). Si el problema continúa, escribe a info@vendor.example con esta información:\n\n{0}",
                "Le moteur multimédia n'a pas pu être chargé.\n\nRéinstallez EllaVan avec le setup (www.vendor.example/programme/). Si le problème persiste, écrivez à info@vendor.example avec ces informations :\n\n{0}",
                "Multimedya motoru yüklenemedi.\n\nLütfen EllaVan'ı kurulumla yeniden yükleyin (www.vendor.example/programme/). Sorun sürerse şu bilgilerle info@vendor.example adresine yazın:\n\n{0}"
            },
            ["engine_error_title"] = new[] { "EllaVan — Startproblem", "EllaVan — start problem", "EllaVan — problema di avvio", "EllaVan — problema al iniciar", "EllaVan — problème de démarrage", "EllaVan — başlatma sorunu" },
            ["crash"] = new[] { "Absturz", "Crash", "Arresto anomalo", "Fallo", "Plantage", "Çökme" },
            ["browser_failed"] = new[] { "Konnte den Browser nicht öffnen:\n{0}", "Could not open the browser:\n{0}", "Impossibile aprire il browser:\n{0}", "No se pudo abrir el navegador:\n{0}", "Impossible d'ouvrir le navigateur :\n{0}", "Tarayıcı açılamadı:\n{0}" },
            ["meta_updated"] = new[] { "Metadaten aktualisiert: {0}", "Metadata updated: {0}", "Metadati aggiornati: {0}", "Metadatos actualizados: {0}", "Métadonnées mises à jour : {0}", "Meta veriler güncellendi: {0}" },
            ["settings_saved"] = new[] { "Einstellungen gespeichert.", "Settings saved.", "Impostazioni salvate.", "Ajustes guardados.", "Réglages enregistrés.", "Ayarlar kaydedildi." },
            ["select_title_first"] = new[] { "Bitte zuerst einen Titel in der Liste auswählen.", "Please select a title in the list first.", "Seleziona prima un titolo nell'elenco.", "Selecciona primero un título de la lista.", "Sélectionnez d'abord un titre dans la liste.", "Lütfen önce listeden bir başlık seçin." },
            ["media_info"] = new[] { "Medieninformationen", "Media information", "Informazioni multimediali", "Información multimedia", "Informations multimédia", "Medya bilgileri" },
            ["play_first"] = new[] { "Bitte zuerst einen Titel abspielen.", "Please play a title first.", "Riproduci prima un titolo.", "Reproduce primero un título.", "Lisez d'abord un titre.", "Lütfen önce bir parça çalın." },
            ["eq_failed"] = new[] { "Equalizer konnte nicht geöffnet werden:\n{0}", "Equalizer could not be opened:\n{0}", "Impossibile aprire l'equalizzatore:\n{0}", "No se pudo abrir el ecualizador:\n{0}", "Impossible d'ouvrir l'égaliseur :\n{0}", "Ekolayzer açılamadı:\n{0}" },
            ["default_info"] = new[]
            {
                "Windows öffnet jetzt die Standard-Apps-Einstellungen.\n\nSuche dort „EllaVan“ oder wähle einen Dateityp (z. B. .mp3, .flac) und stelle EllaVan als Standard ein.\n\nHinweis: Microsoft erlaubt Programmen seit Windows 10 nicht mehr, sich selbst als Standard festzulegen — das musst du manuell bestätigen.",
                "Windows now opens the default apps settings.\n\nSearch for “EllaVan” there or pick a file type (e.g. .mp3, .flac) and set EllaVan as default.\n\nNote: since Windows 10, Microsoft no longer allows programs to set themselves as default — you have to confirm it manually.",
                "Windows apre ora le impostazioni delle app predefinite.\n\nCerca “EllaVan” oppure scegli un tipo di file (es. .mp3, .flac) e imposta EllaVan come predefinito.\n\nNota: da Windows 10 Microsoft non permette più ai programmi di impostarsi da soli come predefiniti — devi confermarlo manualmente.",
                "Windows abre ahora la configuración de aplicaciones predeterminadas.\n\nBusca «EllaVan» o elige un tipo de archivo (p. ej. .mp3, .flac) y establece EllaVan como predeterminado.\n\nNota: desde Windows 10, Microsoft ya no permite que los programas se establezcan solos como predeterminados — debes confirmarlo manualmente.",
                "Windows ouvre maintenant les paramètres des applications par défaut.\n\nCherchez « EllaVan » ou choisissez un type de fichier (ex. .mp3, .flac) et définissez EllaVan par défaut.\n\nRemarque : depuis Windows 10, Microsoft n'autorise plus les programmes à se définir eux-mêmes par défaut — vous devez le confirmer manuellement.",
                "Windows şimdi varsayılan uygulamalar ayarlarını açıyor.\n\nOrada “EllaVan”ı arayın veya bir dosya türü seçin (ör. .mp3, .flac) ve EllaVan'ı varsayılan yapın.\n\nNot: Windows 10'dan beri Microsoft programların kendilerini varsayılan yapmasına izin vermiyor — bunu elle onaylamanız gerekir."
            },
            ["default_title"] = new[] { "Als Standard festlegen", "Set as default", "Imposta come predefinito", "Establecer como predeterminado", "Définir par défaut", "Varsayılan yap" },
            ["default_failed"] = new[] { "Die Einstellungen konnten nicht geöffnet werden. Bitte manuell über Windows-Einstellungen → Apps → Standard-Apps.", "The settings could not be opened. Please go to Windows Settings → Apps → Default apps manually.", "Impossibile aprire le impostazioni. Vai manualmente in Impostazioni di Windows → App → App predefinite.", "No se pudo abrir la configuración. Ve manualmente a Configuración de Windows → Aplicaciones → Aplicaciones predeterminadas.", "Impossible d'ouvrir les paramètres. Allez manuellement dans Paramètres Windows → Applications → Applications par défaut.", "Ayarlar açılamadı. Lütfen elle Windows Ayarları → Uygulamalar → Varsayılan uygulamalar'a gidin." },
            ["library_empty_pl"] = new[] { "Die Bibliothek ist leer. Füge zuerst Dateien oder einen Ordner hinzu, bevor du eine Wiedergabeliste speicherst.", "The library is empty. Add files or a folder first before saving a playlist.", "La libreria è vuota. Aggiungi prima file o una cartella prima di salvare una playlist.", "La biblioteca está vacía. Añade primero archivos o una carpeta antes de guardar una lista.", "La bibliothèque est vide. Ajoutez d'abord des fichiers ou un dossier avant d'enregistrer une playlist.", "Kitaplık boş. Çalma listesi kaydetmeden önce dosya veya klasör ekleyin." },
            ["pl_save_title"] = new[] { "Wiedergabeliste speichern", "Save playlist", "Salva playlist", "Guardar lista", "Enregistrer la playlist", "Çalma listesini kaydet" },
            ["pl_filter_save"] = new[] { "M3U-Wiedergabeliste (*.m3u8)|*.m3u8|M3U-Wiedergabeliste (*.m3u)|*.m3u", "M3U playlist (*.m3u8)|*.m3u8|M3U playlist (*.m3u)|*.m3u", "Playlist M3U (*.m3u8)|*.m3u8|Playlist M3U (*.m3u)|*.m3u", "Lista M3U (*.m3u8)|*.m3u8|Lista M3U (*.m3u)|*.m3u", "Playlist M3U (*.m3u8)|*.m3u8|Playlist M3U (*.m3u)|*.m3u", "M3U çalma listesi (*.m3u8)|*.m3u8|M3U çalma listesi (*.m3u)|*.m3u" },
            ["pl_new_name"] = new[] { "Neue Wiedergabeliste.m3u8", "New playlist.m3u8", "Nuova playlist.m3u8", "Nueva lista.m3u8", "Nouvelle playlist.m3u8", "Yeni çalma listesi.m3u8" },
            ["pl_saved"] = new[] { "Wiedergabeliste gespeichert: {0}", "Playlist saved: {0}", "Playlist salvata: {0}", "Lista guardada: {0}", "Playlist enregistrée : {0}", "Çalma listesi kaydedildi: {0}" },
            ["pl_save_failed"] = new[] { "Wiedergabeliste konnte nicht gespeichert werden:\n{0}", "Playlist could not be saved:\n{0}", "Impossibile salvare la playlist:\n{0}", "No se pudo guardar la lista:\n{0}", "Impossible d'enregistrer la playlist :\n{0}", "Çalma listesi kaydedilemedi:\n{0}" },
            ["pl_open_title"] = new[] { "Wiedergabeliste öffnen", "Open playlist", "Apri playlist", "Abrir lista", "Ouvrir une playlist", "Çalma listesi aç" },
            ["pl_filter_open"] = new[] { "M3U-Wiedergabeliste (*.m3u;*.m3u8)|*.m3u;*.m3u8|Alle Dateien|*.*", "M3U playlist (*.m3u;*.m3u8)|*.m3u;*.m3u8|All files|*.*", "Playlist M3U (*.m3u;*.m3u8)|*.m3u;*.m3u8|Tutti i file|*.*", "Lista M3U (*.m3u;*.m3u8)|*.m3u;*.m3u8|Todos los archivos|*.*", "Playlist M3U (*.m3u;*.m3u8)|*.m3u;*.m3u8|Tous les fichiers|*.*", "M3U çalma listesi (*.m3u;*.m3u8)|*.m3u;*.m3u8|Tüm dosyalar|*.*" },
            ["pl_loaded"] = new[] { "Wiedergabeliste geladen: {0} neue Datei(en) aus {1}", "Playlist loaded: {0} new file(s) from {1}", "Playlist caricata: {0} nuovi file da {1}", "Lista cargada: {0} archivo(s) nuevo(s) de {1}", "Playlist chargée : {0} nouveau(x) fichier(s) depuis {1}", "Çalma listesi yüklendi: {1} içinden {0} yeni dosya" },
            ["pl_load_failed"] = new[] { "Wiedergabeliste konnte nicht geladen werden:\n{0}", "Playlist could not be loaded:\n{0}", "Impossibile caricare la playlist:\n{0}", "No se pudo cargar la lista:\n{0}", "Impossible de charger la playlist :\n{0}", "Çalma listesi yüklenemedi:\n{0}" },
            ["no_audio_in_lib"] = new[] { "Die Bibliothek enthält keine Audiotitel. Bitte zuerst Ordner scannen.", "The library contains no audio tracks. Please scan folders first.", "La libreria non contiene brani audio. Scansiona prima le cartelle.", "La biblioteca no contiene pistas de audio. Analiza primero carpetas.", "La bibliothèque ne contient aucun titre audio. Analysez d'abord des dossiers.", "Kitaplıkta ses parçası yok. Lütfen önce klasörleri tarayın." },
            ["about_title"] = new[] { "Über EllaVan", "About EllaVan", "Informazioni su EllaVan", "Acerca de EllaVan", "À propos d'EllaVan", "EllaVan hakkında" },
            ["about_body"] = new[]
            {
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nKostenloser Musik-Player für Windows (VLC-basiert).\nhttps://www.vendor.example",
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nFree music player for Windows (VLC-based).\nhttps://www.vendor.example",
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nLettore musicale gratuito per Windows (basato su VLC).\nhttps://www.vendor.example",
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nReproductor de música gratuito para Windows (basado en VLC).\nhttps://www.vendor.example",
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nLecteur de musique gratuit pour Windows (basé sur VLC).\nhttps://www.vendor.example",
                "EllaVan {0}\n(c) Example Software Studio, Sampletown\n\nWindows için ücretsiz müzik çalar (VLC tabanlı).\nhttps://www.vendor.example"
            },
            ["burn_head"] = new[] { "AUDIO-CD BRENNEN", "BURN AUDIO CD", "MASTERIZZA CD AUDIO", "GRABAR CD DE AUDIO", "GRAVER UN CD AUDIO", "SES CD'Sİ YAZ" },
            ["back_queue"] = new[] { "←  Warteschlange", "←  Queue", "←  Coda", "←  Cola", "←  File d'attente", "←  Sıra" },
            ["back_queue_tip"] = new[] { "Zurück zur Warteschlange", "Back to the queue", "Torna alla coda", "Volver a la cola", "Retour à la file d'attente", "Sıraya dön" },
            ["recorder"] = new[] { "Brenner:", "Burner:", "Masterizzatore:", "Grabadora:", "Graveur :", "Yazıcı:" },
            ["rescan_tip"] = new[] { "Brenner neu suchen", "Rescan burners", "Cerca di nuovo i masterizzatori", "Volver a buscar grabadoras", "Rechercher à nouveau les graveurs", "Yazıcıları yeniden ara" },
            ["add_file"] = new[] { "+ Datei", "+ File", "+ File", "+ Archivo", "+ Fichier", "+ Dosya" },
            ["add_file_tip"] = new[] { "Datei vom Datenträger hinzufügen", "Add a file from disk", "Aggiungi un file dal disco", "Añadir un archivo del disco", "Ajouter un fichier du disque", "Diskten dosya ekle" },
            ["add_playlist"] = new[] { "+ Playlist", "+ Playlist", "+ Playlist", "+ Lista", "+ Playlist", "+ Liste" },
            ["add_playlist_tip"] = new[] { "Aktuelle Wiedergabeliste übernehmen", "Add the current playlist", "Aggiungi la playlist attuale", "Añadir la lista actual", "Ajouter la playlist actuelle", "Geçerli çalma listesini ekle" },
            ["remove"] = new[] { "Entfernen", "Remove", "Rimuovi", "Quitar", "Retirer", "Kaldır" },
            ["remove_tip"] = new[] { "Markierten Eintrag entfernen", "Remove the selected entry", "Rimuovi la voce selezionata", "Quitar la entrada seleccionada", "Retirer l'entrée sélectionnée", "Seçili girdiyi kaldır" },
            ["clear"] = new[] { "Leeren", "Clear", "Svuota", "Vaciar", "Vider", "Temizle" },
            ["clear_tip"] = new[] { "Komplette Brennliste leeren", "Clear the whole burn list", "Svuota l'intera lista", "Vaciar toda la lista", "Vider toute la liste", "Tüm yazma listesini temizle" },
            ["drop_here"] = new[] { "Titel hier hereinziehen", "Drag tracks here", "Trascina qui i brani", "Arrastra aquí las pistas", "Glissez les titres ici", "Parçaları buraya sürükleyin" },
            ["drop_hint"] = new[] { "Aus der Bibliothek links oder vom Datei-Explorer", "From the library on the left or from File Explorer", "Dalla libreria a sinistra o da Esplora file", "Desde la biblioteca a la izquierda o desde el Explorador", "Depuis la bibliothèque à gauche ou l'Explorateur", "Soldaki kitaplıktan veya Dosya Gezgini'nden" },
            ["burn_capacity"] = new[] { "{0} Titel — ca. {1} Min. / 80 Min.", "{0} tracks — approx. {1} min / 80 min", "{0} brani — circa {1} min / 80 min", "{0} pistas — aprox. {1} min / 80 min", "{0} titres — env. {1} min / 80 min", "{0} parça — yaklaşık {1} dk / 80 dk" },
            ["burn_cd"] = new[] { "Audio-CD brennen", "Burn audio CD", "Masterizza CD audio", "Grabar CD de audio", "Graver un CD audio", "Ses CD'si yaz" },
            ["searching_burners"] = new[] { "Suche Brenner…", "Looking for burners…", "Ricerca masterizzatori…", "Buscando grabadoras…", "Recherche de graveurs…", "Yazıcılar aranıyor…" },
            ["drive_n"] = new[] { "Laufwerk {0}", "Drive {0}", "Unità {0}", "Unidad {0}", "Lecteur {0}", "Sürücü {0}" },
            ["imapi_missing"] = new[] { "Brennen wird auf diesem System nicht unterstützt (IMAPI2 fehlt).", "Burning is not supported on this system (IMAPI2 missing).", "La masterizzazione non è supportata su questo sistema (manca IMAPI2).", "La grabación no es compatible con este sistema (falta IMAPI2).", "La gravure n'est pas prise en charge sur ce système (IMAPI2 manquant).", "Bu sistemde yazma desteklenmiyor (IMAPI2 eksik)." },
            ["burner_scan_failed"] = new[] { "Brenner-Suche fehlgeschlagen: {0}", "Burner search failed: {0}", "Ricerca masterizzatori non riuscita: {0}", "Error al buscar grabadoras: {0}", "Échec de la recherche de graveurs : {0}", "Yazıcı araması başarısız: {0}" },
            ["burners_found"] = new[] { "{0} Brenner gefunden.", "{0} burner(s) found.", "{0} masterizzatori trovati.", "{0} grabadora(s) encontrada(s).", "{0} graveur(s) trouvé(s).", "{0} yazıcı bulundu." },
            ["no_burner"] = new[] { "Kein CD/DVD-Brenner gefunden.", "No CD/DVD burner found.", "Nessun masterizzatore CD/DVD trovato.", "No se encontró grabadora de CD/DVD.", "Aucun graveur CD/DVD trouvé.", "CD/DVD yazıcı bulunamadı." },
            ["pick_audio_title"] = new[] { "Audio-Titel für die CD auswählen", "Select audio tracks for the CD", "Seleziona i brani audio per il CD", "Selecciona pistas de audio para el CD", "Sélectionner des titres audio pour le CD", "CD için ses parçalarını seçin" },
            ["audio_filter"] = new[] { "Audio-Dateien|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Alle Dateien|*.*", "Audio files|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|All files|*.*", "File audio|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Tutti i file|*.*", "Archivos de audio|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Todos los archivos|*.*", "Fichiers audio|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Tous les fichiers|*.*", "Ses dosyaları|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Tüm dosyalar|*.*" },
            ["no_audio_in_pl"] = new[] { "Keine Audiotitel in der aktuellen Wiedergabeliste.", "No audio tracks in the current playlist.", "Nessun brano audio nella playlist attuale.", "No hay pistas de audio en la lista actual.", "Aucun titre audio dans la playlist actuelle.", "Geçerli çalma listesinde ses parçası yok." },
            ["burn_cleared"] = new[] { "Brennliste geleert.", "Burn list cleared.", "Lista svuotata.", "Lista vaciada.", "Liste vidée.", "Yazma listesi temizlendi." },
            ["n_added"] = new[] { "{0} hinzugefügt.", "{0} added.", "{0} aggiunti.", "{0} añadidos.", "{0} ajouté(s).", "{0} eklendi." },
            ["n_added_skipped"] = new[] { "{0} hinzugefügt, {1} übersprungen.", "{0} added, {1} skipped.", "{0} aggiunti, {1} saltati.", "{0} añadidos, {1} omitidos.", "{0} ajouté(s), {1} ignoré(s).", "{0} eklendi, {1} atlandı." },
            ["add_tracks_first"] = new[] { "Bitte zuerst Titel hinzufügen.", "Please add tracks first.", "Aggiungi prima dei brani.", "Añade primero pistas.", "Ajoutez d'abord des titres.", "Lütfen önce parça ekleyin." },
            ["pick_burner"] = new[] { "Bitte einen Brenner auswählen.", "Please select a burner.", "Seleziona un masterizzatore.", "Selecciona una grabadora.", "Sélectionnez un graveur.", "Lütfen bir yazıcı seçin." },
            ["burn_confirm"] = new[]
            {
                "Audio-CD mit {0} Titel(n) brennen?\n\nAlle Titel werden in das CD-Audio-Format (44100 Hz, 16 Bit, Stereo) umgewandelt.\nBitte sicherstellen, dass ein leerer CD-Rohling eingelegt ist.",
                "Burn an audio CD with {0} track(s)?\n\nAll tracks are converted to CD audio format (44100 Hz, 16 bit, stereo).\nPlease make sure a blank CD is inserted.",
                "Masterizzare un CD audio con {0} brani?\n\nTutti i brani vengono convertiti nel formato CD audio (44100 Hz, 16 bit, stereo).\nAssicurati che sia inserito un CD vergine.",
                "¿Grabar un CD de audio con {0} pista(s)?\n\nTodas las pistas se convierten al formato CD de audio (44100 Hz, 16 bits, estéreo).\nAsegúrate de que haya un CD virgen.",
                "Graver un CD audio avec {0} titre(s) ?\n\nTous les titres sont convertis au format CD audio (44100 Hz, 16 bits, stéréo).\nAssurez-vous qu'un CD vierge est inséré.",
                "{0} parçalı bir ses CD'si yazılsın mı?\n\nTüm parçalar CD ses biçimine (44100 Hz, 16 bit, stereo) dönüştürülür.\nLütfen boş bir CD takılı olduğundan emin olun."
            },
            ["converting"] = new[] { "Wandle Titel um...", "Converting tracks...", "Conversione dei brani...", "Convirtiendo pistas...", "Conversion des titres...", "Parçalar dönüştürülüyor..." },
            ["converting_n"] = new[] { "Wandle um {0}/{1}: {2}", "Converting {0}/{1}: {2}", "Conversione {0}/{1}: {2}", "Convirtiendo {0}/{1}: {2}", "Conversion {0}/{1} : {2}", "Dönüştürülüyor {0}/{1}: {2}" },
            ["convert_failed"] = new[] { "Umwandlung fehlgeschlagen: {0}", "Conversion failed: {0}", "Conversione non riuscita: {0}", "Error de conversión: {0}", "Échec de la conversion : {0}", "Dönüştürme başarısız: {0}" },
            ["max_99"] = new[] { "Eine Audio-CD kann höchstens 99 Titel enthalten.", "An audio CD can hold at most 99 tracks.", "Un CD audio può contenere al massimo 99 brani.", "Un CD de audio admite como máximo 99 pistas.", "Un CD audio peut contenir au maximum 99 titres.", "Bir ses CD'si en fazla 99 parça içerebilir." },
            ["too_long"] = new[] { "Zu lang für eine CD: ca. {0} Min. (max. 80). Bitte Titel entfernen.", "Too long for a CD: approx. {0} min (max. 80). Please remove tracks.", "Troppo lungo per un CD: circa {0} min (max 80). Rimuovi dei brani.", "Demasiado largo para un CD: aprox. {0} min (máx. 80). Quita pistas.", "Trop long pour un CD : env. {0} min (max. 80). Retirez des titres.", "CD için çok uzun: yaklaşık {0} dk (en fazla 80). Lütfen parça çıkarın." },
            ["burn_starting"] = new[] { "Brennvorgang wird gestartet...", "Starting to burn...", "Avvio della masterizzazione...", "Iniciando la grabación...", "Démarrage de la gravure...", "Yazma başlatılıyor..." },
            ["burn_ok_status"] = new[] { "Audio-CD erfolgreich gebrannt!", "Audio CD burned successfully!", "CD audio masterizzato con successo!", "¡CD de audio grabado con éxito!", "CD audio gravé avec succès !", "Ses CD'si başarıyla yazıldı!" },
            ["done"] = new[] { "Fertig", "Done", "Fatto", "Listo", "Terminé", "Tamam" },
            ["burn_error_status"] = new[] { "Brennfehler: {0}", "Burn error: {0}", "Errore di masterizzazione: {0}", "Error de grabación: {0}", "Erreur de gravure : {0}", "Yazma hatası: {0}" },
            ["burn_failed"] = new[] { "Brennvorgang fehlgeschlagen:\n{0}", "Burning failed:\n{0}", "Masterizzazione non riuscita:\n{0}", "La grabación falló:\n{0}", "Échec de la gravure :\n{0}", "Yazma başarısız:\n{0}" },
            ["error_status"] = new[] { "Fehler: {0}", "Error: {0}", "Errore: {0}", "Error: {0}", "Erreur : {0}", "Hata: {0}" },
            ["burn_error"] = new[] { "Fehler beim Brennen:\n{0}", "Error while burning:\n{0}", "Errore durante la masterizzazione:\n{0}", "Error al grabar:\n{0}", "Erreur pendant la gravure :\n{0}", "Yazma sırasında hata:\n{0}" },
            ["no_audio_cd_media"] = new[] { "Der eingelegte Datenträger unterstützt kein Audio-CD-Brennen. Bitte einen leeren CD-R/CD-RW einlegen.", "The inserted disc does not support audio CD burning. Please insert a blank CD-R/CD-RW.", "Il disco inserito non supporta la masterizzazione di CD audio. Inserisci un CD-R/CD-RW vuoto.", "El disco insertado no admite grabar CD de audio. Inserta un CD-R/CD-RW virgen.", "Le disque inséré ne permet pas de graver un CD audio. Insérez un CD-R/CD-RW vierge.", "Takılı disk ses CD'si yazmayı desteklemiyor. Lütfen boş bir CD-R/CD-RW takın." },
            ["not_enough_space"] = new[] { "Nicht genug Platz auf der CD: benötigt ca. {0} Min., frei ca. {1} Min.", "Not enough space on the CD: needs approx. {0} min, free approx. {1} min.", "Spazio insufficiente sul CD: servono circa {0} min, liberi circa {1} min.", "No hay espacio suficiente en el CD: se necesitan aprox. {0} min, libres aprox. {1} min.", "Pas assez de place sur le CD : il faut env. {0} min, libre env. {1} min.", "CD'de yeterli alan yok: yaklaşık {0} dk gerekli, yaklaşık {1} dk boş." },
            ["burning_track"] = new[] { "Brenne Titel {0}/{1}...", "Burning track {0}/{1}...", "Masterizzazione brano {0}/{1}...", "Grabando pista {0}/{1}...", "Gravure du titre {0}/{1}...", "Parça yazılıyor {0}/{1}..." },
            ["eq_tip"] = new[] { "Equalizer", "Equalizer", "Equalizzatore", "Ecualizador", "Égaliseur", "Ekolayzer" },
            ["mini_tip"] = new[] { "Mini-Player", "Mini player", "Mini player", "Minirreproductor", "Mini-lecteur", "Mini oynatıcı" },
            ["back_player_tip"] = new[] { "Zurück zum Player", "Back to the player", "Torna al player", "Volver al reproductor", "Retour au lecteur", "Oynatıcıya dön" },
            ["eq_head"] = new[] { "EQUALIZER", "EQUALIZER", "EQUALIZZATORE", "ECUALIZADOR", "ÉGALISEUR", "EKOLAYZER" },
            ["preset"] = new[] { "Voreinstellung:", "Preset:", "Preset:", "Ajuste:", "Préréglage :", "Hazır ayar:" },
            ["activate"] = new[] { "Aktivieren", "Enable", "Attiva", "Activar", "Activer", "Etkinleştir" },
            ["reset"] = new[] { "Zurücksetzen", "Reset", "Ripristina", "Restablecer", "Réinitialiser", "Sıfırla" },
            ["close"] = new[] { "Schließen", "Close", "Chiudi", "Cerrar", "Fermer", "Kapat" },
            ["cancel"] = new[] { "Abbrechen", "Cancel", "Annulla", "Cancelar", "Annuler", "İptal" },
            ["save"] = new[] { "Speichern", "Save", "Salva", "Guardar", "Enregistrer", "Kaydet" },
            ["save_dots"] = new[] { "Speichern...", "Save...", "Salva...", "Guardar...", "Enregistrer...", "Kaydet..." },
            ["auto_title"] = new[] { "Automatische Wiedergabeliste erstellen", "Create automatic playlist", "Crea playlist automatica", "Crear lista automática", "Créer une playlist automatique", "Otomatik çalma listesi oluştur" },
            ["auto_head"] = new[] { "AUTOMATISCHE WIEDERGABELISTE", "AUTOMATIC PLAYLIST", "PLAYLIST AUTOMATICA", "LISTA AUTOMÁTICA", "PLAYLIST AUTOMATIQUE", "OTOMATİK ÇALMA LİSTESİ" },
            ["auto_rule"] = new[] { "Regel: Titel werden anhand folgender Kriterien ausgewählt.", "Rule: tracks are selected by the following criteria.", "Regola: i brani vengono scelti con i seguenti criteri.", "Regla: las pistas se eligen según estos criterios.", "Règle : les titres sont choisis selon les critères suivants.", "Kural: parçalar aşağıdaki ölçütlere göre seçilir." },
            ["artist_contains"] = new[] { "Interpret enthält", "Artist contains", "Artista contiene", "Artista contiene", "Artiste contient", "Sanatçı şunu içerir" },
            ["album_contains"] = new[] { "Album enthält", "Album contains", "Album contiene", "Álbum contiene", "Album contient", "Albüm şunu içerir" },
            ["genre_contains"] = new[] { "Genre enthält", "Genre contains", "Genere contiene", "Género contiene", "Genre contient", "Tür şunu içerir" },
            ["max_tracks"] = new[] { "Max. Titel", "Max. tracks", "Max brani", "Máx. pistas", "Titres max.", "En fazla parça" },
            ["no_matches"] = new[] { "Keine Treffer. Bitte Regel anpassen.", "No matches. Please adjust the rule.", "Nessun risultato. Modifica la regola.", "Sin resultados. Ajusta la regla.", "Aucun résultat. Ajustez la règle.", "Eşleşme yok. Lütfen kuralı değiştirin." },
            ["auto_save_title"] = new[] { "Automatische Wiedergabeliste speichern", "Save automatic playlist", "Salva playlist automatica", "Guardar lista automática", "Enregistrer la playlist automatique", "Otomatik çalma listesini kaydet" },
            ["auto_filter"] = new[] { "M3U-Wiedergabeliste (*.m3u8)|*.m3u8", "M3U playlist (*.m3u8)|*.m3u8", "Playlist M3U (*.m3u8)|*.m3u8", "Lista M3U (*.m3u8)|*.m3u8", "Playlist M3U (*.m3u8)|*.m3u8", "M3U çalma listesi (*.m3u8)|*.m3u8" },
            ["auto_name"] = new[] { "Auto-Wiedergabeliste.m3u8", "Auto playlist.m3u8", "Playlist automatica.m3u8", "Lista automática.m3u8", "Playlist auto.m3u8", "Otomatik liste.m3u8" },
            ["n_saved"] = new[] { "{0} Titel gespeichert.", "{0} tracks saved.", "{0} brani salvati.", "{0} pistas guardadas.", "{0} titres enregistrés.", "{0} parça kaydedildi." },
            ["save_failed"] = new[] { "Speichern fehlgeschlagen:\n{0}", "Saving failed:\n{0}", "Salvataggio non riuscito:\n{0}", "Error al guardar:\n{0}", "Échec de l'enregistrement :\n{0}", "Kaydetme başarısız:\n{0}" },
            ["meta_head"] = new[] { "MEDIENINFORMATIONEN BEARBEITEN", "EDIT MEDIA INFORMATION", "MODIFICA INFORMAZIONI", "EDITAR INFORMACIÓN", "MODIFIER LES INFORMATIONS", "MEDYA BİLGİLERİNİ DÜZENLE" },
            ["year"] = new[] { "Jahr", "Year", "Anno", "Año", "Année", "Yıl" },
            ["track_no"] = new[] { "Titelnummer", "Track number", "Numero brano", "Número de pista", "Numéro de piste", "Parça numarası" },
            ["meta_read_failed"] = new[] { "Metadaten konnten nicht gelesen werden:\n{0}", "Metadata could not be read:\n{0}", "Impossibile leggere i metadati:\n{0}", "No se pudieron leer los metadatos:\n{0}", "Impossible de lire les métadonnées :\n{0}", "Meta veriler okunamadı:\n{0}" },
            ["opt_title"] = new[] { "Optionen", "Options", "Opzioni", "Opciones", "Options", "Seçenekler" },
            ["opt_head"] = new[] { "OPTIONEN", "OPTIONS", "OPZIONI", "OPCIONES", "OPTIONS", "SEÇENEKLER" },
            ["opt_general"] = new[] { "Allgemein", "General", "Generale", "General", "Général", "Genel" },
            ["opt_volume"] = new[] { "Standard-Lautstärke", "Default volume", "Volume predefinito", "Volumen predeterminado", "Volume par défaut", "Varsayılan ses düzeyi" },
            ["opt_autoscan"] = new[] { "Beim Start automatisch Bibliotheken durchsuchen", "Scan libraries automatically at start", "Scansiona le librerie all'avvio", "Analizar bibliotecas al iniciar", "Analyser les bibliothèques au démarrage", "Açılışta kitaplıkları otomatik tara" },
            ["opt_shuffle"] = new[] { "Zufall/Wiederholen beim Start wiederherstellen", "Restore shuffle/repeat at start", "Ripristina casuale/ripeti all'avvio", "Restaurar aleatorio/repetir al iniciar", "Restaurer aléatoire/répéter au démarrage", "Açılışta karıştır/tekrarla ayarını geri yükle" },
            ["opt_libraries"] = new[] { "Bibliotheken", "Libraries", "Librerie", "Bibliotecas", "Bibliothèques", "Kitaplıklar" },
            ["opt_lib_hint"] = new[] { "Ordner, die beim Start durchsucht werden. Leer = Musik-Ordner.", "Folders scanned at start. Empty = Music folder.", "Cartelle scansionate all'avvio. Vuoto = cartella Musica.", "Carpetas analizadas al iniciar. Vacío = carpeta Música.", "Dossiers analysés au démarrage. Vide = dossier Musique.", "Açılışta taranan klasörler. Boş = Müzik klasörü." },
            ["add_dots"] = new[] { "Hinzufügen...", "Add...", "Aggiungi...", "Añadir...", "Ajouter...", "Ekle..." },
            ["opt_nav"] = new[] { "Navigationsbereich", "Navigation pane", "Riquadro di navigazione", "Panel de navegación", "Volet de navigation", "Gezinti bölmesi" },
            ["opt_nav_hint"] = new[] { "Sichtbare Bereiche in der Seitenleiste:", "Visible sections in the sidebar:", "Sezioni visibili nella barra laterale:", "Secciones visibles en la barra lateral:", "Sections visibles dans la barre latérale :", "Kenar çubuğunda görünen bölümler:" },
            ["videos"] = new[] { "Videos", "Videos", "Video", "Vídeos", "Vidéos", "Videolar" },
            ["pictures"] = new[] { "Bilder", "Pictures", "Immagini", "Imágenes", "Images", "Resimler" },
            ["other_media"] = new[] { "Andere Medien", "Other media", "Altri media", "Otros medios", "Autres médias", "Diğer medya" },
            ["opt_cache"] = new[] { "Zwischenspeicher", "Cache", "Cache", "Caché", "Cache", "Önbellek" },
            ["opt_cache_hint"] = new[] { "Der Metadaten-Zwischenspeicher beschleunigt den Start.", "The metadata cache speeds up the start.", "La cache dei metadati velocizza l'avvio.", "La caché de metadatos acelera el inicio.", "Le cache des métadonnées accélère le démarrage.", "Meta veri önbelleği açılışı hızlandırır." },
            ["opt_cache_clear"] = new[] { "Metadaten-Zwischenspeicher leeren", "Clear metadata cache", "Svuota cache dei metadati", "Vaciar caché de metadatos", "Vider le cache des métadonnées", "Meta veri önbelleğini temizle" },
            ["cache_cleared"] = new[] { "Zwischenspeicher wurde geleert.", "Cache cleared.", "Cache svuotata.", "Caché vaciada.", "Cache vidé.", "Önbellek temizlendi." },
            ["pick_folder"] = new[] { "Ordner auswählen, der zur Bibliothek hinzugefügt werden soll", "Select a folder to add to the library", "Seleziona una cartella da aggiungere alla libreria", "Selecciona una carpeta para añadir a la biblioteca", "Sélectionnez un dossier à ajouter à la bibliothèque", "Kitaplığa eklenecek klasörü seçin" },
            ["set_appearance"] = new[] { "Darstellung", "Appearance", "Aspetto", "Apariencia", "Apparence", "Görünüm" },
            ["mode_system"] = new[] { "Wie Windows", "Like Windows", "Come Windows", "Como Windows", "Comme Windows", "Windows gibi" },
            ["mode_light"] = new[] { "Hell", "Light", "Chiaro", "Claro", "Clair", "Açık" },
            ["mode_dark"] = new[] { "Dunkel", "Dark", "Scuro", "Oscuro", "Sombre", "Koyu" },
            ["set_language"] = new[] { "Sprache", "Language", "Lingua", "Idioma", "Langue", "Dil" },
            ["set_updates"] = new[] { "Updates", "Updates", "Aggiornamenti", "Actualizaciones", "Mises à jour", "Güncellemeler" },
            ["upd_installed"] = new[] { "Installiert: EllaVan {0}", "Installed: EllaVan {0}", "Installato: EllaVan {0}", "Instalado: EllaVan {0}", "Installé : EllaVan {0}", "Yüklü: EllaVan {0}" },
            ["upd_auto"] = new[] { "Beim Start automatisch nach Updates suchen", "Check for updates automatically at start", "Cerca aggiornamenti all'avvio", "Buscar actualizaciones al iniciar", "Rechercher les mises à jour au démarrage", "Açılışta güncellemeleri otomatik denetle" },
            ["upd_check_now"] = new[] { "Jetzt nach Updates suchen", "Check for updates now", "Cerca aggiornamenti ora", "Buscar actualizaciones ahora", "Rechercher maintenant", "Güncellemeleri şimdi denetle" },
            ["upd_checking"] = new[] { "Suche …", "Checking …", "Ricerca …", "Buscando …", "Recherche …", "Denetleniyor …" },
            ["upd_none"] = new[] { "Du hast die neueste Version.", "You have the latest version.", "Hai l'ultima versione.", "Tienes la última versión.", "Vous avez la dernière version.", "En son sürüme sahipsiniz." },
            ["upd_offline"] = new[] { "Update-Server nicht erreichbar.", "Update server not reachable.", "Server degli aggiornamenti non raggiungibile.", "Servidor de actualizaciones no disponible.", "Serveur de mises à jour injoignable.", "Güncelleme sunucusuna ulaşılamıyor." },
            ["upd_available"] = new[] { "Neue Version {0} verfügbar", "New version {0} available", "Nuova versione {0} disponibile", "Nueva versión {0} disponible", "Nouvelle version {0} disponible", "Yeni sürüm {0} mevcut" },
            ["upd_now"] = new[] { "Jetzt aktualisieren", "Update now", "Aggiorna ora", "Actualizar ahora", "Mettre à jour", "Şimdi güncelle" },
            ["upd_later"] = new[] { "Später", "Later", "Più tardi", "Más tarde", "Plus tard", "Sonra" },
            ["upd_required"] = new[] { "Update erforderlich", "Update required", "Aggiornamento obbligatorio", "Actualización obligatoria", "Mise à jour obligatoire", "Güncelleme gerekli" },
            ["upd_required_text"] = new[] { "Ein Update ist erforderlich. EllaVan startet erst nach der Aktualisierung wieder.", "An update is required. EllaVan will only start again after updating.", "È necessario un aggiornamento. EllaVan si avvierà di nuovo solo dopo l'aggiornamento.", "Se requiere una actualización. EllaVan solo volverá a iniciarse después de actualizar.", "Une mise à jour est nécessaire. EllaVan ne redémarrera qu'après la mise à jour.", "Bir güncelleme gerekiyor. EllaVan ancak güncellemeden sonra yeniden başlar." },
            ["upd_quit"] = new[] { "Beenden", "Quit", "Esci", "Salir", "Quitter", "Çıkış" },
            ["upd_mandatory"] = new[] { "Updates sind Pflicht: EllaVan sucht bei jedem Start nach einer neuen Version.", "Updates are required: EllaVan checks for a new version every time it starts.", "Gli aggiornamenti sono obbligatori: EllaVan cerca una nuova versione a ogni avvio.", "Las actualizaciones son obligatorias: EllaVan busca una nueva versión cada vez que se inicia.", "Les mises à jour sont obligatoires : EllaVan recherche une nouvelle version à chaque démarrage.", "Güncellemeler zorunludur: EllaVan her başlatmada yeni bir sürüm arar." },
            ["upd_skip"] = new[] { "Diese Version überspringen", "Skip this version", "Salta questa versione", "Omitir esta versión", "Ignorer cette version", "Bu sürümü atla" },
            ["upd_downloading"] = new[] { "Update wird geladen … {0} %", "Downloading update … {0} %", "Download aggiornamento … {0} %", "Descargando actualización … {0} %", "Téléchargement de la mise à jour … {0} %", "Güncelleme indiriliyor … %{0}" },
            ["upd_starting"] = new[] { "Installation wird gestartet …", "Starting installation …", "Avvio dell'installazione …", "Iniciando la instalación …", "Lancement de l'installation …", "Kurulum başlatılıyor …" },
            ["upd_failed"] = new[] { "Update fehlgeschlagen:\n{0}", "Update failed:\n{0}", "Aggiornamento non riuscito:\n{0}", "La actualización falló:\n{0}", "Échec de la mise à jour :\n{0}", "Güncelleme başarısız:\n{0}" },
            ["upd_busy"] = new[] { "Bitte warte, bis das Brennen fertig ist.", "Please wait until burning has finished.", "Attendi la fine della masterizzazione.", "Espera a que termine la grabación.", "Patientez jusqu'à la fin de la gravure.", "Lütfen yazma işlemi bitene kadar bekleyin." },
            ["set_support"] = new[] { "Unterstützen", "Support", "Sostieni", "Apoyar", "Soutenir", "Destek ol" },
            ["support_text"] = new[]
            {
                "EllaVan ist und bleibt kostenlos – ohne Abo, ohne Lizenz, ohne Werbung. Wenn dir das Programm gefällt, freue ich mich über eine kleine Spende.",
                "EllaVan is and stays free – no subscription, no licence, no ads. If you like the program, a small donation is much appreciated.",
                "EllaVan è e resterà gratuito – senza abbonamento, senza licenza, senza pubblicità. Se il programma ti piace, una piccola donazione mi farà piacere.",
                "EllaVan es y seguirá siendo gratis – sin suscripción, sin licencia, sin anuncios. Si te gusta el programa, me alegrará una pequeña donación.",
                "EllaVan est et restera gratuit – sans abonnement, sans licence, sans publicité. Si le programme vous plaît, un petit don me fera plaisir.",
                "EllaVan ücretsizdir ve öyle kalacak – abonelik, lisans ve reklam yok. Programı beğendiyseniz küçük bir bağış beni mutlu eder."
            },
            ["donate"] = new[] { "Spenden über Ko-fi", "Donate via Ko-fi", "Dona tramite Ko-fi", "Donar con Ko-fi", "Faire un don via Ko-fi", "Ko-fi ile bağış yap" },
            ["set_about"] = new[] { "Über", "About", "Informazioni", "Acerca de", "À propos", "Hakkında" },
            ["about_text"] = new[] { "EllaVan {0} · kostenlos und werbefrei · Example Software Studio", "EllaVan {0} · free and ad-free · Example Software Studio", "EllaVan {0} · gratuito e senza pubblicità · Example Software Studio", "EllaVan {0} · gratis y sin anuncios · Example Software Studio", "EllaVan {0} · gratuit et sans publicité · Example Software Studio", "EllaVan {0} · ücretsiz ve reklamsız · Example Software Studio" },
            ["link_website"] = new[] { "Website", "Website", "Sito web", "Sitio web", "Site web", "Web sitesi" },
            ["link_privacy"] = new[] { "Datenschutz", "Privacy", "Privacy", "Privacidad", "Confidentialité", "Gizlilik" },
            ["link_contact"] = new[] { "Kontakt", "Contact", "Contatto", "Contacto", "Contact", "İletişim" },
            ["dt_title"] = new[] { "Disc-Werkzeuge", "Disc tools", "Strumenti disco", "Herramientas de disco", "Outils disque", "Disk araçları" },
            ["dt_open"] = new[] { "Daten-Disc / ISO …", "Data disc / ISO …", "Disco dati / ISO …", "Disco de datos / ISO …", "Disque de données / ISO …", "Veri diski / ISO …" },
            ["dt_tab_data"] = new[] { "Daten-Disc / ISO erstellen", "Data disc / create ISO", "Disco dati / crea ISO", "Disco de datos / crear ISO", "Disque de données / créer ISO", "Veri diski / ISO oluştur" },
            ["dt_tab_iso"] = new[] { "ISO brennen", "Burn ISO", "Masterizza ISO", "Grabar ISO", "Graver un ISO", "ISO yaz" },
            ["dt_tab_erase"] = new[] { "RW-Disc löschen", "Erase RW disc", "Cancella disco RW", "Borrar disco RW", "Effacer un disque RW", "RW diski sil" },
            ["dt_drive"] = new[] { "Brenner:", "Burner:", "Masterizzatore:", "Grabadora:", "Graveur :", "Yazıcı:" },
            ["dt_add_files"] = new[] { "+ Dateien", "+ Files", "+ File", "+ Archivos", "+ Fichiers", "+ Dosyalar" },
            ["dt_add_folder"] = new[] { "+ Ordner", "+ Folder", "+ Cartella", "+ Carpeta", "+ Dossier", "+ Klasör" },
            ["dt_label"] = new[] { "Disc-Name:", "Disc name:", "Nome disco:", "Nombre del disco:", "Nom du disque :", "Disk adı:" },
            ["dt_size"] = new[] { "{0} Einträge · {1}  (CD 700 MB · DVD 4,7 GB · Blu-ray 25 GB)", "{0} entries · {1}  (CD 700 MB · DVD 4.7 GB · Blu-ray 25 GB)", "{0} voci · {1}  (CD 700 MB · DVD 4,7 GB · Blu-ray 25 GB)", "{0} entradas · {1}  (CD 700 MB · DVD 4,7 GB · Blu-ray 25 GB)", "{0} entrées · {1}  (CD 700 Mo · DVD 4,7 Go · Blu-ray 25 Go)", "{0} girdi · {1}  (CD 700 MB · DVD 4,7 GB · Blu-ray 25 GB)" },
            ["dt_burn_data"] = new[] { "Auf Disc brennen", "Burn to disc", "Masterizza su disco", "Grabar en disco", "Graver sur disque", "Diske yaz" },
            ["dt_save_iso"] = new[] { "Als ISO-Datei speichern", "Save as ISO file", "Salva come file ISO", "Guardar como archivo ISO", "Enregistrer en fichier ISO", "ISO dosyası olarak kaydet" },
            ["dt_iso_hint"] = new[] { "Eine ISO-Datei (z. B. Windows- oder Linux-Abbild) unverändert auf CD/DVD/Blu-ray schreiben.", "Write an ISO file (e.g. a Windows or Linux image) unchanged to CD/DVD/Blu-ray.", "Scrivi un file ISO (es. immagine di Windows o Linux) invariato su CD/DVD/Blu-ray.", "Graba un archivo ISO (p. ej. imagen de Windows o Linux) sin cambios en CD/DVD/Blu-ray.", "Graver un fichier ISO (ex. image Windows ou Linux) tel quel sur CD/DVD/Blu-ray.", "Bir ISO dosyasını (ör. Windows veya Linux kalıbı) olduğu gibi CD/DVD/Blu-ray'e yazın." },
            ["dt_pick_iso"] = new[] { "ISO-Datei wählen …", "Choose ISO file …", "Scegli file ISO …", "Elegir archivo ISO …", "Choisir un fichier ISO …", "ISO dosyası seç …" },
            ["dt_no_iso"] = new[] { "Keine ISO-Datei gewählt.", "No ISO file selected.", "Nessun file ISO selezionato.", "Ningún archivo ISO seleccionado.", "Aucun fichier ISO choisi.", "ISO dosyası seçilmedi." },
            ["dt_erase_hint"] = new[]
            {
                "Löscht eine wiederbeschreibbare Disc (CD-RW, DVD-RW, BD-RE). Schnell dauert wenige Minuten, vollständig je nach Disc bis zu einer Stunde.",
                "Erases a rewritable disc (CD-RW, DVD-RW, BD-RE). Quick takes a few minutes, full can take up to an hour depending on the disc.",
                "Cancella un disco riscrivibile (CD-RW, DVD-RW, BD-RE). Rapida: pochi minuti, completa: fino a un'ora a seconda del disco.",
                "Borra un disco regrabable (CD-RW, DVD-RW, BD-RE). Rápido tarda unos minutos, completo hasta una hora según el disco.",
                "Efface un disque réinscriptible (CD-RW, DVD-RW, BD-RE). Rapide : quelques minutes, complet : jusqu'à une heure selon le disque.",
                "Yeniden yazılabilir bir diski (CD-RW, DVD-RW, BD-RE) siler. Hızlı birkaç dakika, tam silme diske göre bir saate kadar sürebilir."
            },
            ["dt_erase_quick"] = new[] { "Schnell löschen", "Quick erase", "Cancellazione rapida", "Borrado rápido", "Effacement rapide", "Hızlı sil" },
            ["dt_erase_full"] = new[] { "Vollständig löschen", "Full erase", "Cancellazione completa", "Borrado completo", "Effacement complet", "Tam sil" },
            ["dt_confirm_erase"] = new[] { "Alle Daten auf der Disc im Laufwerk werden gelöscht. Fortfahren?", "All data on the disc in the drive will be erased. Continue?", "Tutti i dati sul disco nell'unità verranno cancellati. Continuare?", "Se borrarán todos los datos del disco de la unidad. ¿Continuar?", "Toutes les données du disque dans le lecteur seront effacées. Continuer ?", "Sürücüdeki diskteki tüm veriler silinecek. Devam edilsin mi?" },
            ["dt_working"] = new[] { "Bitte warten – das kann einige Minuten dauern …", "Please wait – this can take a few minutes …", "Attendi – può richiedere alcuni minuti …", "Espera – puede tardar unos minutos …", "Patientez – cela peut prendre quelques minutes …", "Lütfen bekleyin – bu birkaç dakika sürebilir …" },
            ["dt_done_burn"] = new[] { "Disc erfolgreich gebrannt.", "Disc burned successfully.", "Disco masterizzato con successo.", "Disco grabado con éxito.", "Disque gravé avec succès.", "Disk başarıyla yazıldı." },
            ["dt_done_iso"] = new[] { "ISO-Datei gespeichert ({0}).", "ISO file saved ({0}).", "File ISO salvato ({0}).", "Archivo ISO guardado ({0}).", "Fichier ISO enregistré ({0}).", "ISO dosyası kaydedildi ({0})." },
            ["dt_done_erase"] = new[] { "Disc gelöscht.", "Disc erased.", "Disco cancellato.", "Disco borrado.", "Disque effacé.", "Disk silindi." },
            ["dt_failed"] = new[] { "Fehlgeschlagen: {0}", "Failed: {0}", "Non riuscito: {0}", "Error: {0}", "Échec : {0}", "Başarısız: {0}" },
            ["dt_empty"] = new[] { "Bitte zuerst Dateien oder Ordner hinzufügen.", "Please add files or folders first.", "Aggiungi prima file o cartelle.", "Añade primero archivos o carpetas.", "Ajoutez d'abord des fichiers ou dossiers.", "Lütfen önce dosya veya klasör ekleyin." },
            ["dt_need_blank"] = new[] { "Bitte eine leere, beschreibbare CD/DVD/Blu-ray einlegen.", "Please insert a blank writable CD/DVD/Blu-ray.", "Inserisci un CD/DVD/Blu-ray vergine scrivibile.", "Inserta un CD/DVD/Blu-ray virgen grabable.", "Insérez un CD/DVD/Blu-ray vierge inscriptible.", "Lütfen boş, yazılabilir bir CD/DVD/Blu-ray takın." },
            ["dt_need_rw"] = new[] { "Im Laufwerk liegt keine wiederbeschreibbare Disc (CD-RW, DVD-RW, BD-RE).", "There is no rewritable disc (CD-RW, DVD-RW, BD-RE) in the drive.", "Nell'unità non c'è un disco riscrivibile (CD-RW, DVD-RW, BD-RE).", "No hay un disco regrabable (CD-RW, DVD-RW, BD-RE) en la unidad.", "Aucun disque réinscriptible (CD-RW, DVD-RW, BD-RE) dans le lecteur.", "Sürücüde yeniden yazılabilir disk (CD-RW, DVD-RW, BD-RE) yok." },
            ["dt_too_big"] = new[] { "Die ISO-Datei ist zu groß für diese Disc ({0}, frei {1}).", "The ISO file is too large for this disc ({0}, free {1}).", "Il file ISO è troppo grande per questo disco ({0}, liberi {1}).", "El archivo ISO es demasiado grande para este disco ({0}, libre {1}).", "Le fichier ISO est trop gros pour ce disque ({0}, libre {1}).", "ISO dosyası bu disk için çok büyük ({0}, boş {1})." },
            ["dt_iso_filter"] = new[] { "ISO-Abbild (*.iso)|*.iso", "ISO image (*.iso)|*.iso", "Immagine ISO (*.iso)|*.iso", "Imagen ISO (*.iso)|*.iso", "Image ISO (*.iso)|*.iso", "ISO kalıbı (*.iso)|*.iso" },
            ["dt_all_files"] = new[] { "Alle Dateien|*.*", "All files|*.*", "Tutti i file|*.*", "Todos los archivos|*.*", "Tous les fichiers|*.*", "Tüm dosyalar|*.*" },
            ["dt_pick_folder"] = new[] { "Ordner für die Disc auswählen", "Select a folder for the disc", "Seleziona una cartella per il disco", "Selecciona una carpeta para el disco", "Sélectionnez un dossier pour le disque", "Disk için klasör seçin" },
            ["folder"] = new[] { "Ordner", "Folder", "Cartella", "Carpeta", "Dossier", "Klasör" },
            ["dur_hm"] = new[] { "{0} Std {1} Min", "{0} h {1} min", "{0} h {1} min", "{0} h {1} min", "{0} h {1} min", "{0} sa {1} dk" },
            ["dur_m"] = new[] { "{0} Min", "{0} min", "{0} min", "{0} min", "{0} min", "{0} dk" },
            ["back"] = new[] { "←  Zurück", "←  Back", "←  Indietro", "←  Atrás", "←  Retour", "←  Geri" },
            ["play_all"] = new[] { "▶  Abspielen", "▶  Play", "▶  Riproduci", "▶  Reproducir", "▶  Lire", "▶  Çal" },
            ["prev"] = new[] { "Vorheriger Titel", "Previous track", "Brano precedente", "Pista anterior", "Titre précédent", "Önceki parça" },
            ["play_pause"] = new[] { "Wiedergabe / Pause", "Play / pause", "Riproduci / pausa", "Reproducir / pausa", "Lecture / pause", "Oynat / duraklat" },
            ["next"] = new[] { "Nächster Titel", "Next track", "Brano successivo", "Pista siguiente", "Titre suivant", "Sonraki parça" },
            ["opt_standard_tab"] = new[] { "Darstellung & Updates", "Appearance & updates", "Aspetto e aggiornamenti", "Apariencia y actualizaciones", "Apparence et mises à jour", "Görünüm ve güncellemeler" }
        };
    }
}
