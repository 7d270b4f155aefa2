// Called by a media player once its media is loaded.
public delegate void MediaPlayerDoneLoading(MediaPlayer player);
