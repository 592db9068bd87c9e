/*
 * Paints SandBar menus and toolbars in the Office 2002 style. When Skybound reports that visual
 * styles are enabled, button highlights, menu check boxes and grab handles are instead drawn from
 * the theme's Toolbar and Rebar classes, and hot images are adjusted before the base draws them.
 * Menu bar and toolbar backgrounds are always filled with the system Control colour, while menu
 * backgrounds and menu item highlights go straight to the base renderer.
 */
using System.Windows.Forms;
using TD.SandBar;
using TD.SandDock;
using System.Drawing;

namespace GarleTra.HEKPlus.SandBar
{
		public class HEKPlusRenderer : TD.SandBar.Office2002Renderer
		{
			public HEKPlusRenderer()
			{
			}
			
			/// <summary>
			/// With visual styles on, a hot image that is also pressed is drawn one pixel down and
			/// right, so bounds at (10,10) become (11,11). A hot image that is not pressed gets the
			/// Selected flag added, so the base draws it as selected. In every other case the state
			/// passes through unchanged.
			/// </summary>
			public override void DrawImageCore(System.Drawing.Image image,System.Drawing.Graphics graphics, DrawItemState state, Rectangle bounds) 
			{
				if(Skybound.VisualStyles.ThemeInformation.VisualStylesEnabled){
					if((state &  DrawItemState.HotLight) == DrawItemState.HotLight){
						if( (state & DrawItemState.Selected) == DrawItemState.Selected){
							bounds.X += 1;
							bounds.Y += 1;
							base.DrawImageCore(image, graphics, state       , bounds);
						}
						else  base.DrawImageCore(image, graphics, state |DrawItemState.Selected      , bounds);
					}
						
					else base.DrawImageCore(image, graphics, state        , bounds);
				}
				
				else base.DrawImageCore(image, graphics, state        , bounds);

			}


			public override void DrawMenuBackground( Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft)
			{
				base.DrawMenuBackground(graphics, bounds, marginWidth, breakOffset, breakSize, menuDirection, rightToLeft);
			}
			
			public override void DrawMenuItemHighlight( Graphics graphics, MenuButtonItem item, Rectangle bounds)
			{
				
				base.DrawMenuItemHighlight(graphics, item, bounds);
			}
			
			/// <summary>
			/// With visual styles on, the theme's Toolbar part 1, state 5 background fills the
			/// whole bounds whether checked or not. A checked item then gets a check glyph inset by
			/// 2 pixels on each side, so a 16x16 box gets a 12x12 glyph at offset (2,2).
			/// </summary>
			public override void DrawMenuItemCheck( Graphics graphics, MenuButtonItem item, bool drawCheckMark, Rectangle bounds)
			{
				if(Skybound.VisualStyles.ThemeInformation.VisualStylesEnabled){
					if(drawCheckMark){
						Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,1,5,bounds, bounds);
						
						bounds.X += 2;
						bounds.Y += 2;
						bounds.Width -= 4;
						bounds.Height -= 4;
						System.Windows.Forms.ControlPaint.DrawMenuGlyph(graphics, bounds, System.Windows.Forms.MenuGlyph.Checkmark);
					}
					else Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,1,5,bounds, bounds);
					
				}
				else base.DrawMenuItemCheck(graphics, item, drawCheckMark, bounds);
			}
			
			/// <summary>
			/// The theme part is 2 for drop-down buttons and 1 otherwise. The state number is
			/// picked in priority order: Disabled gives 4, hot and selected gives 3, hot and
			/// checked gives 6, hot alone gives 2, checked but not hot gives 5, and anything else
			/// gives 1.
			/// </summary>
			public override void DrawButtonHighlight(Graphics graphics, Rectangle bounds, DrawItemState state, bool dropDown)
			{
				if(Skybound.VisualStyles.ThemeInformation.VisualStylesEnabled){
					if((state & DrawItemState.Disabled) == DrawItemState.Disabled){
						Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,4,bounds, bounds);
					}else{
						if((state &  DrawItemState.HotLight) == DrawItemState.HotLight){
							if((state & DrawItemState.Selected ) == DrawItemState.Selected){
								Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,3,bounds, bounds);
							}else{
								if((state & DrawItemState.Checked ) == DrawItemState.Checked){
									Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,6,bounds, bounds);
								}else{
									Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,2,bounds, bounds);
								}
							}
						}
						else{
							if( (state & DrawItemState.Checked) == DrawItemState.Checked){
								Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,5,bounds, bounds);
							}else{
								Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Toolbar,dropDown?2:1,1,bounds, bounds);
							}
						}
					}
				}
				else base.DrawButtonHighlight(graphics,bounds, state, dropDown);
			}
			
			/// <summary>
			/// Bounds and vertical are ignored, and Graphics.Clear fills the drawing surface with
			/// SystemColors.Control whether or not visual styles are on.
			/// </summary>
			public override void DrawMenuBarBackground(TD.SandBar.MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical)
			{
				graphics.Clear(System.Drawing.SystemColors.Control);
			}

			/// <summary>
			/// Same fill as the menu bar, so toolbars and menu bars get a matching background.
			/// </summary>
			public override void DrawToolBarBackground(TD.SandBar.ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical)
			{
				graphics.Clear(System.Drawing.SystemColors.Control);
			}
			
			
			
			/// <summary>
			/// The Rebar part is 2 when vertical and 1 when horizontal, with state 0 in both cases.
			/// </summary>
			public override void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical)
			{
				
				if(Skybound.VisualStyles.ThemeInformation.VisualStylesEnabled){
					Skybound.VisualStyles.ThemePaint.Draw(graphics,new Control(),Skybound.VisualStyles.ThemeClasses.Rebar,vertical?2:1,0,bounds, bounds);
				}
				else base.DrawToolBarGrabHandle(graphics, bounds, vertical);
			}

		}
}
