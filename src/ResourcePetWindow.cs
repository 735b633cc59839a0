/*
 * Shows a borderless, always-on-top floating character in the corner of the desktop work area. The
 * character gently bobs up and down and shows a one-line, colour-coded status count taken from a
 * ScanSnapshot.
 */
using System; using System.Linq; using System.Windows; using System.Windows.Controls; using System.Windows.Input; using System.Windows.Media; using System.Windows.Media.Animation; using System.Windows.Media.Imaging; namespace DriverForgeUltimate;
public sealed class ResourcePetWindow:Window{private readonly Image image=new(){Width=150,Height=170,Stretch=Stretch.Uniform};private readonly TextBlock status=new(){FontWeight=FontWeights.Bold,Foreground=Brushes.White,HorizontalAlignment=HorizontalAlignment.Center};
/// <summary>
/// Placed 22 px in from the bottom-right of the work area; the panel moves between -7 and 8 px over
/// 1.2 s each way. Right-click hides the window without closing it, so it can be shown again.
/// </summary>
public ResourcePetWindow(){Width=220;Height=235;WindowStyle=WindowStyle.None;AllowsTransparency=true;Background=Brushes.Transparent;Topmost=true;ShowInTaskbar=false;ResizeMode=ResizeMode.NoResize;var panel=new StackPanel();panel.Children.Add(image);panel.Children.Add(status);Content=panel;var area=SystemParameters.WorkArea;Left=area.Right-Width-22;Top=area.Bottom-Height-22;var transform=new TranslateTransform();panel.RenderTransform=transform;transform.BeginAnimation(TranslateTransform.YProperty,new DoubleAnimation(-7,8,TimeSpan.FromMilliseconds(1200)){AutoReverse=true,RepeatBehavior=RepeatBehavior.Forever,EasingFunction=new SineEase()});MouseRightButtonUp+=(_,_)=>Hide();}
/// <summary>
/// Unrecognised names use the robot GIF; a failed image load is ignored and leaves the previous
/// image in place.
/// </summary>
public void SetCharacter(string name){var file=name switch{"Nova"=>"nova-poses.png","Skye"=>"skye-poses.png","Atlas"=>"atlas-poses.png","Teddy"=>"teddy-poses.png","Cyberfox"=>"cyberfox-poses.png","Gearhound"=>"gearhound.png",_=>""};var source=file==""?"pack://application:,,,/Assets/PixelRobot/robot-idle.gif":"pack://application:,,,/Assets/ResourcePets/"+file;try{image.Source=new BitmapImage(new Uri(source));}catch{}}
/// <summary>
/// Critical findings take precedence over Review and Warning: for example, two Review and one
/// Warning with no Critical give "3 NEED REVIEW" in amber.
/// </summary>
public void Update(ScanSnapshot s){int critical=s.Findings.Count(x=>x.Risk=="Critical");int review=s.Findings.Count(x=>x.Risk is "Review" or "Warning");status.Text=critical>0?$"{critical} CRITICAL":review>0?$"{review} NEED REVIEW":"ALL CLEAR";status.Foreground=new SolidColorBrush(critical>0?Color.FromRgb(255,124,139):review>0?Color.FromRgb(255,180,84):Color.FromRgb(102,242,181));}}
