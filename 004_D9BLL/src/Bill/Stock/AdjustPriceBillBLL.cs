namespace D9.BLL.Bill.Stock {
    class AdjustPriceBillBLL {
    }
}
