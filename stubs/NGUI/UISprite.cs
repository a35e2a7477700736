// Stand-in of NGUI's UISprite: an atlas sprite widget; only its widget values (alpha, depth) are used.
public class UISprite : UIWidget { }
