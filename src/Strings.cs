/// <summary>
/// Holds the app's French interface text as compile-time constants, grouped by screen: dialogs and
/// prompts, main menu, login, profile stand and in-game labels. Entries containing {0} or {1} are
/// composite format strings to be filled with string.Format before display, and the rest are shown
/// as written. Because each member is const, its value is copied into every calling assembly at
/// compile time, so an edit only takes effect where callers are rebuilt.
/// </summary>
public static class Strings {
    // General
    public const string okText = "OK";
    public const string cancelText = "Annuler";
    /// <summary>
    /// Composite format where {0} receives the error detail after a line break, e.g.
    /// string.Format(errorText, "timeout") yields "Erreur" with "timeout" on the next line.
    /// </summary>
    public const string errorText = "Erreur\n{0}";

    // Parameters
    public const string registerTooShortInputText = "Votre {0} doit faire au minimum {1} caractères.";
    public const string registerEmailCorrectAskText = "Vous allez recevoir un email de validation pour terminer l'inscription. Confirmer l'envoi à cette adresse email?";
    /// <summary>
    /// The first sentence is shared word for word with the next constant, so a change to the
    /// warning about losing local progress has to be made in both.
    /// </summary>
    public const string registerAlreadyValidatedProfileText = "Changer de profil vous fera perdre votre progression locale.\nVoulez-vous confirmer l'envoi à cette adresse email pour la création du profil?";
    public const string loginAlreadyValidatedProfileText = "Changer de profil vous fera perdre votre progression locale.\nVoulez-vous changer de profil?";
    /// <summary>
    /// Short alerts with no placeholder; passing them through string.Format leaves them unchanged
    /// because they contain no braces.
    /// </summary>
    public const string noInternetConnection = "Pas de connexion internet!";
    public const string noServerConnection = "Pas de connexion au server!";
    public const string noSavedGameText = "Pas de partie enregistrée en local. Si vous avez déjà réalisé une progression sur un parcours avec un profil, vous pouvez télécharger cet avancement dans le menu 'parcours'.";
    public const string noGameToSaveOnlineText = "Aucune partie à sauvegarder en ligne.";
    public const string noProfilForSaveText = "Aucun profil détecté. Pour sauvegarder votre progression en ligne, veuillez d'abord vous connecter avec un profil.";
    public const string noProfilForLoadText = "Aucun profil détecté. Pour charger votre progression sauvegardée en ligne, veuillez d'abord vous connecter avec un profil.";
    /// <summary>
    /// {0} is replaced with the track name, which ends up inside single quotes; braces inside that
    /// name cause no trouble because only the format string itself is parsed for placeholders.
    /// </summary>
    public const string gameSavedAskText = "Voulez-vous sauvegarder en ligne la progression de votre parcours '{0}'?";
    public const string gameSavedText = "Progression sauvegardée.";
    public const string trackProgressionDownloadedAskText = "Voulez-vous télécharger la sauvegarde de votre progression en ligne du parcours '{0}'? Cela va écraser vos progressions locales.";
    public const string trackProgressionDownloadedText = "Données du parcours téléchargées. Vous pouvez continuez votre partie.";
    public const string trackUpdateAskText = "Voulez-vous récupérer la dernière version du parcours '{0}'?";
    public const string trackUpdatedText = "Parcours mis à jour.";
    public const string loginSuccessText = "Login réussi. Si vous avez déjà réalisé une progression sur un parcours, vous pouvez télécharger cet avancement depuis le menu 'parcours'.";
    public const string registerSuccessText = "Merci pour votre enregistrement.\nVeuillez cliquez sur le lien dans l'email que vous avez reçu pour valider votre profil. Une fois fait, vous pourrez vous connecter.";
    public const string resetPasswordEmailSendText = "Un email vous a été envoyé. Cliquez sur le lien reçu pour réinitialiser votre mot-de-passe.\nC'est seulement après cela que vous pourrez entrer votre nouveau mot-de-passe.";
    public const string newPasswordSavedSuccessText = "Nouveau mot-de-passe enregistré. Merci.";
    public const string resetPasswordSuccessAskText = "Voulez-vous vraiment ré-initialiser votre mot-de-passe?";
    /// <summary>
    /// The space after the line break indents the remark line slightly in the rendered text, and
    /// the next constant uses the same layout.
    /// </summary>
    public const string looseTrackProgressionAskText = "Attention, vous allez perdre votre progression actuelle locale si vous changez de parcours. Voulez-vous le faire?\n Remarque: le processus est assez long...";
    public const string sameTrackDownloadAskText = "Ce parcours est déjà téléchargé. Voulez-vous vraiment le re-télécharger?\n Remarque: le processus est assez long...";
    public const string downloadTrackAskText = "Le téléchargement de parcours est assez long et requiert une bonne connexion. Voulez-vous le faire maintenant?";
    public const string uploadPhotoAskText = "Voulez-vous uploader votre photo en ligne?";
    public const string uploadPhotoNotPossible = "Vous ne pouvez pas uploader votre photo car vous n'avez pas crée de profil.";
    public const string pictureUploadedText = "Votre photo a bien été uploadée.";
    public const string noTrackText = "Vous devez choisir un parcours avant de commencer l'aventure.";
    public const string trackResourcesDownloadedText = "Parcours prêt!";
    public const string trackResourcesDownloadedInternetRequiredText = "La gestion de parcours nécessite une connection à internet afin de télécharger toutes les ressources associées.";
    public const string trackUpdateAvailableAskText = "Une mise-à-jour de votre parcours est disponible. Voulez-vous la télécharger?";
    public const string localisationNoEnabledText = "La localisation GPS n'est pas active. Veillez l'activer afin d'utiliser cette application.";
    public const string startOutsideAreaAskText = "Pour commencer le jeu vous devez vous trouvez dans une zone géographique déterminée. Voulez-vous être guidé jusqu'au point de départ du parcours?";
    public const string outsideAreaAskText = "Vous êtes en train de quitter la zone de jeu. Voulez-vous être guidé jusqu'au point de départ du parcours?";
    public const string trackHashNotCorrectText = "Désolé, le parcours a été édité sans autorisation. La clé ne correspond pas.";
    public const string debugModeText = "Mode debug activé.";
    public const string fillRequestedFieldsText = "Veuillez remplir tous les champs, excepté évidemment le champ du mot de passe...";
    public const string fillAllFieldsText = "Remplissez tous les champs, svp.";
    /// <summary>
    /// In the three help prompts, {0} takes the point cost of the help, e.g. a penalty of 20
    /// renders "Vous allez perdre 20 points." on the second line.
    /// </summary>
    public const string helpCompassText = "Voulez-vous vraiment afficher temporairement la boussole pour vous guider au prochain point?\nVous allez perdre {0} points.";
    public const string helpRevealMapText = "Voulez-vous vraiment révéler temporairement le trajet jusqu'au prochain point?\nVous allez perdre {0} points.";
    public const string helpPhoneText = "Voulez-vous vraiment téléphoner pour avoir de l'aide afin de trouver le prochain point?\nVous allez perdre {0} points.";

    /// <summary>
    /// {0} receives the final score; an int such as 1500 formats with the default pattern as
    /// "1500", with no group separator.
    /// </summary>
    public const string gameFinishedText = "Bravo! Vous avez terminé le parcours avec un score de {0} points.\nVous pouvez sauvegarder ce score en ligne depuis le menu principal afin de faire monter le score de la communauté!";
    public const string skipQuestionText = "Voulez-vous vraiment passer cette question?\nVous allez perdre {0} points.";
    public const string noValidatedPasswordProfileText = "Le mot-de-passe de votre profil n'a pas été validé. Veuillez en entrer un nouveau.";
    public const string skipPuzzleText = "Voulez-vous vraiment passer ce puzzle?\nVous allez perdre {0} points.";

    /// <summary>
    /// Two line breaks leave a blank line between the connectivity notice and the threshold
    /// sentence, where {0} takes the community score target.
    /// </summary>
    public const string usersScoreProgressionInfoText = "Requiert une connexion internet.\n\nSi le score de tous les joueurs qui ont sauvegardé leur progression en ligne dépasse {0}, quelque chose pourrait bien se passer...";
    public const string quitApplicationText = "Voulez-vous fermer l'application?";

    public const string noProfileNoSaveText = "Sans profil, il n'est pas possible de sauvegarder la partie en ligne.";
    public const string noValidatedProfileNoSaveText = "Sans profil validé, il n'est pas possible de sauvegarder la partie en ligne.";
    public const string noValidatedPasswordProfileNoSaveText = "Sans un profil avec mot-de-passe validé, il n'est pas possible de sauvegarder la partie.";
    public const string alreadySavedGameText = "Attention, cela va écraser vos données locales.";

    public const string newGameAskText = "Commencez une nouvelle partie?";
    public const string continueGameAskText = "Continuer la partie?";

    // Main
    public const string link = "liens:";
    public const string website1 = "";
    public const string website2 = "Besso";

    /// <summary>
    /// Verbatim string: line breaks are kept exactly as typed, including the empty first line. The
    /// &lt;b&gt; and &lt;color&gt; tags are Unity rich text, which renders as bold and colour only
    /// in components with rich text enabled and otherwise appears as literal tags.
    /// </summary>
    public const string infoText = @"
<b>CREDITS</b>


<b>- Production -</b>

Jalnolix Tourisme
<color=grey>Marc Dupont
Luc Favre</color>

Telrevio SA
<color=grey>Paul Girard
Henri Blanc</color>



<b>- Conception -</b>

Jalnolix Tourisme
<color=grey>Luc Favre
Denis Rochat</color>

Telrevio SA
<color=grey>Pierre-André Meunier</color>



<b>- Illustrations -</b>

<color=grey>Zanko
Eric Vuille</color>



<b>- Vidéos d'animations -</b>

<color=grey>Julien Bonvin</color>



<b>- Développement -</b>

Telrevio SA
<color=grey>Pierre-André Meunier</color>



<color=navy>Made with Unity3D</color>

";

    public const string initialisationText = "Initialisation...\nMerci pour votre patience.";
    public const string skipIntroText = "Passer intro";
    public const string loadingText = "Chargement...";
    /// <summary>
    /// Ends with a colon and a space and has no placeholder, so the track name is appended to it by
    /// concatenation rather than formatting.
    /// </summary>
    public const string trackSelectedText = "Parcours sélectionné : ";
    public const string noTrackSelectedText = "Aucun parcours sélectionné.";
    public const string trackDownloadingText = "Parcours en cours de téléchargement...\nMerci pour votre patience.";
    public const string downloadTrackProgressText = "Reprendre la sauvegarde en ligne";
    public const string noOnlineProfileText = "Aucun profil";
    public const string startNewGameText = "Nouvelle partie";
    public const string continueGameText = "Continuer la partie";
    public const string saveGameText = "Sauver la progression en ligne";
    public const string profileText = "Profil";
    public const string trackText = "Parcours";
    public const string introText = "Video intro";
    /// <summary>
    /// {0} receives the frame rate; without a format specifier a float prints its full default
    /// representation (e.g. 59.71234), so passing a rounded value keeps the label short.
    /// </summary>
    public const string fpsText = "FPS {0}";
    public const string usersScoreProgressionText = "Score de la communaute: {0}";
    public const string usersScoreProgressionNoInternetText = "Score de la communaute?";

    // Login
    public const string loginText = "Utiliser un existant";
    public const string registerText = "Creer un nouveau";
    public const string nickNameText = "Pseudo";
    public const string passwordText = "Mot-de-passe";
    public const string passwordHidden = "Caché";
    public const string emailText = "Email";
    public const string resetPasswordText = "Mot-de-passe perdu?";

    // Stand
    public const string myProfileText = "Mon profil";
    public const string validatedProfileText = "Profil validé";
    public const string notValidatedProfileText = "Profil non-validé";
    public const string waitingPasswordText = "Mot-de-passe en attente";
    public const string notValidatedPasswordText = "Mot-de-passe non-validé";

    // Game
    public const string progressionText = "Progression:\n{0}/{1}";
    /// <summary>
    /// {0} takes the next post and appears on the line below the label.
    /// </summary>
    public const string nextPoiText = "Prochain poste:\n{0}";
    public const string scoreText = "Score: {0}";
    public const string helpText = "Aides:";
    /// <summary>
    /// {0:0.0000} and {1:0.0000} round latitude and longitude to four decimals, e.g. 46.23456
    /// prints as 46.2346, about 11 m of latitude per last digit. The decimal separator follows the
    /// current culture, so under a French culture it prints as a comma.
    /// </summary>
    public const string startOutsideAreaText = "Rendez-vous à ces coordonnées GPS pour commencer l'aventure:\n\nlatitude: {0:0.0000}\nlongitude: {1:0.0000}";
    public const string endGameText = "Parcours terminé! Bravo!";
    public const string backText = "Retour";
    public const string progressionInfoText = "Info";
    public const string compassText = "Compas";
    public const string revealText = "Révéler";
    public const string phoneText = "Téléphoner";
    public const string menuText = "Menu";
}
